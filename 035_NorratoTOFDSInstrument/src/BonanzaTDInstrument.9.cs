/*
 * Gives a BonanzaTD sample its run-time data and turns it into instrument commands. MethodXML
 * builds a sequence XML document from the method configuration, the parameter map, the sequence
 * flags and the local options file. StandbyState pulls the writable component states out of the
 * mode's method file and fills in their brace placeholders. Serialize and Deserialize store the
 * parameter map, config name, mode and sequence id in a set order under the object's lock, and
 * Deserialize then rebuilds the configuration-derived state. Variables puts caller values over
 * mapParameters while dependency formulas run, then restores them. Most members load methodConfig
 * through SetLocalConfig(sLocalConfig) when it is still null.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.Runtime.InteropServices;

using Norrato.TOFDS.Instrument.BonanzaTD;

using Norrato.TOFDS.Interop;
using Norrato.TOFDS.SpectralData;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.UserControls;

#endregion

namespace Norrato.TOFDS.Instrument
{
    /// <summary>
    /// This class is the implementation of the Bonanza TD instrument class.
    /// </summary>
    public partial class BonanzaTDInstrument : SpectralData.SpectralData
    {
        /// <summary>
        /// BonanzaTD specific data used during the real-time operation of the instrument.
        /// Created by the RegisterSample function and used by the BonanzaTDState class.
        /// </summary>
        public new partial class BonanzaVolatileData : VolatileData, IFormulaValueProvider
        {
            /// <summary>
            /// Gets the method XML command.
            /// </summary>
            public string MethodXML
            {
                // Builds the whole document by string concatenation, in a fixed order: Properties,
                // then Sample with Caption, Mode parameters, an optional Recollection, SeqVars and
                // ConfigVars.
                get
                {
                    string xml = null;
                    string sFileName;
                    string sTube = null;
                    string sReject;
                    string sSampleGasUpdate = null;
                    sFileName = null;

                    string sKey;

                    string modePath = null;

                    XmlDocument dom;


                    // Several locals are reused for unrelated values: sTube holds formula results,
                    // sReject holds the sample name and later the restart flag, modePath holds the
                    // method path and later config values, and sSampleGasUpdate holds the mode
                    // label shown in FullCaption.
                    sKey = null;
                    sTube = null;
                    sReject = null;
                    sFileName = null;
                    modePath = null;
                    sSampleGasUpdate = null;

                    string sName;
                    XmlNode xNode = null;

                    dom = null;
                    string str;

                    // The empty string is the result whenever the configuration cannot be loaded
                    // or the mode is unknown, so callers get no partial document.
                    xml = string.Empty;

                    // methodConfig is loaded on first use from sLocalConfig. If it is still null
                    // after that, the block below is skipped and the empty string is returned.
                    if (null == methodConfig)
                    {
                        SetLocalConfig(sLocalConfig);
                    }
                    if (null != methodConfig)
                    {
                        modePath = sMethodMode;
                        // When sMethodMode matches SeqStopMode (case-insensitive), modePath stays
                        // the mode name itself and the caption label is "SeqStop". Any other mode
                        // must be a key in Modes, and then its File is used instead.
                        sSampleGasUpdate = string.Concat("SeqStop", "");
                        if (0 != string.Compare(methodConfig.SeqStopMode, modePath, true))
                        {
                            //se if method file for required mode
                            if (methodConfig.Modes.ContainsKey(sMethodMode))
                            {
                                modePath = methodConfig.Modes[sMethodMode].File;
                                sSampleGasUpdate = sMethodMode;
                            }
                            else
                            {
                                // An unknown mode yields no XML at all, so the parameter-reset
                                // step below does not run for it.
                                return xml;
                            }
                        }

                        sKey = sFile;
                        sTube = "1";
                        sReject = Name;

                        // Only the file name without its extension is kept. For example
                        // "D:\runs\abc.seq" becomes "abc". The extension is stripped only after a
                        // backslash has been found, so "abc.seq" with no directory keeps ".seq".
                        int index = sKey.LastIndexOf('\\');
                        if (0 <= index)
                        {
                            sKey = sKey.Substring(index + 1);
                            index = sKey.LastIndexOf('.');
                            if (0 <= index)
                            {
                                sKey = sKey.Substring(0, index);
                            }
                        }

                        sKey = FixXML(sKey);

                        //dynamic defaults
                        foreach (string key in m_VariableDependencies.Keys)
                        {
                            // Each dependency starts from "1", meaning enabled. If its
                            // DependencyExpr does not evaluate to "1" or "true", its EnabledExpr
                            // is not evaluated. A formula that throws is logged and leaves the
                            // previous value in place.
                            sName = key;
                            VariableDependency vDepend = m_VariableDependencies[sName];

                            sTube = "1";
                            if (!string.IsNullOrEmpty(vDepend.DependencyExpr))
                            {
                                try
                                {
                                    sTube = FormulaInterpreter.ComputeValue(vDepend.DependencyExpr, this, true);
                                }
                                catch (Exception e)
                                {
                                    Tracer.Info(e.Message);
                                }
                            }

                            // EnabledExpr is evaluated only when the dependency condition holds.
                            // For example, a DependencyExpr result of "0" skips it and goes
                            // straight to the reset below.
                            if (sTube == "1" || 0 == string.Compare(sTube, "true", true))
                            {
                                if (!string.IsNullOrEmpty(vDepend.EnabledExpr))
                                {
                                    try
                                    {
                                        sTube = FormulaInterpreter.ComputeValue(vDepend.EnabledExpr, this, true);
                                    }
                                    catch (Exception e)
                                    {
                                        Tracer.Exception(e);
                                    }
                                }
                            }

                            // A disabled variable has its user value replaced by its expanded
                            // default, so the document never carries input for a field the user
                            // could not see. Variables without an entry in mapDefaults keep their
                            // current value.
                            if (sTube == "0" || 0 == string.Compare(sTube, "false", true))
                            {
                                if (mapDefaults.ContainsKey(sName))
                                {
                                    // This writes to mapParameters while the loop runs over
                                    // m_VariableDependencies, a separate dictionary, so the
                                    // enumeration is unaffected.
                                    mapParameters[sName] = DynamicParameterDisplay.ExpandEmbeddedFunctions(mapDefaults[sName], this, false);
                                }
                            }
                        }

                        xml = string.Concat(xml, "<XML>\r\n");
                        xml = string.Concat(xml, "  <Properties>\r\n");
                        xml = string.Concat(xml, "    <Type name=\"sequence\" version=\"0.0.1\" />\r\n");
                        xml = string.Concat(xml, "    <Author>", FixXML((string)Norrato.TOFDS.Preferences.GlobalSetting(GlobalConfigurableItems.CompanyName)), "</Author>\r\n");
                        xml = string.Concat(xml, "    <Description></Description>\r\n");
                        // The creation time is the local clock in 24-hour "yyyy-MM-dd HH:mm:ss"
                        // form.
                        xml = string.Concat(xml, "    <DateCreated>", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "</DateCreated>\r\n");
                        xml = string.Concat(xml, "    <Version>1</Version>\r\n");
                        xml = string.Concat(xml, "  </Properties>\r\n");

                        xml = string.Concat(xml, "  <Sample key=\"", sKey, "\">\r\n");
                        xml = string.Concat(xml, "    <Caption>", sKey, "</Caption>\r\n");
                        // For example, key "abc", mode label "SeqStop" and Name "Run" give "abc -
                        // SeqStop Run".
                        xml = string.Concat(xml, "    <FullCaption>", sKey, " - ", FixXML(sSampleGasUpdate), " ", FixXML(sReject), "</FullCaption>\r\n");

                        //Add SampleSequenceId
                        xml = string.Concat(xml, "    <SampleSequenceId>", SampleSequenceId, "</SampleSequenceId>\r\n");

                        //Add SeqSart_Flag
                        if (0 != ((int)InstanceFlags & (int)SeqFlags.SeqStartFlag))
                        {
                            // SequenceRestart is "1" only when the SeqStartFlag bit is set in
                            // InstanceFlags.
                            sReject = "1";
                        }
                        else
                        {
                            sReject = "0";
                        }
                        xml = string.Concat(xml, "    <SequenceRestart>", sReject, "</SequenceRestart>\r\n");
                        // Method and Mode carry the same path: the mode's file, or the mode name
                        // in the SeqStop case.
                        xml = string.Concat(xml, "    <Method file=\"", modePath, "\" />\r\n");
                        xml = string.Concat(xml, "    <Mode file=\"", modePath, "\">\r\n");

                        //use map as inputted by users, and modified by equipment classes
                        foreach (string sVar in mapParameters.Keys)
                        {
                            // Six well-known sequence variables are taken from the object's
                            // fields, not from the map, so those fields override whatever text the
                            // map holds. The name match is case-sensitive, and all other values
                            // pass through FixXML.
                            string sValue = string.Empty;

                            if (0 == string.Compare(sVar, "SeqVar_Tube"))
                            {
                                int iValue = m_iTube;
                                sValue = iValue.ToString();
                            }
                            else if (0 == string.Compare(sVar, "SeqVar_RecollectionTube"))
                            {
                                int iValue = m_iRecollect;
                                sValue = iValue.ToString();
                            }
                            else if (0 == string.Compare(sVar, "SeqVar_Injections"))
                            {
                                int iValue = m_iInjection;
                                sValue = iValue.ToString();
                            }
                            else if (0 == string.Compare(sVar, "SeqVar_SampleGas"))
                            {
                                sValue = m_sGas;
                            }
                            else if (0 == string.Compare(sVar, "SeqVar_Channel"))
                            {
                                int iValue = m_iChannel;
                                sValue = iValue.ToString();
                            }
                            else if (0 == string.Compare(sVar, "SeqVar_RecollectionType"))
                            {
                                // The recollection type is written as its underlying integer
                                // value.
                                int iValue = (int)m_RecollectionType;
                                sValue = iValue.ToString();
                            }
                            else
                            {
                                sValue = FixXML(mapParameters[sVar]);
                            }

                            xml = string.Concat(xml, "      <Param name=\"", sVar, "\">", sValue, "</Param>\r\n");
                        }
                        xml = string.Concat(xml, "    </Mode>\r\n");

                        // A Recollection element appears only for a positive tube with more than
                        // one sample tube, or a positive recollect index with more than one output
                        // tube. For example, m_iTube=3, SampleTubes=2, OutputTubes=1 gives a
                        // "from" of 3 and no "to".
                        if ((m_iTube > 0 && methodConfig.SampleTubes > 1) ||
                            (m_iRecollect > 0 && methodConfig.OutputTubes > 1)
                            )
                        {
                            xml = string.Concat(xml, "        <Recollection ");
                            if (m_iTube > 0 && methodConfig.SampleTubes > 1)
                            {
                                int iValue = m_iTube;
                                xml = string.Concat(xml, "from=\"", iValue.ToString(), "\" ");
                            }
                            // The "to" attribute needs more than one output tube and a type other
                            // than None. SameTube reuses the source tube and every other type uses
                            // m_iRecollect, so the element can be emitted with neither attribute.
                            if (methodConfig.OutputTubes > 1 && m_RecollectionType != RecollectionType.None)
                            {
                                if (m_RecollectionType == RecollectionType.SameTube)
                                {
                                    int iValue = m_iTube;
                                    xml = string.Concat(xml, "to=\"", iValue.ToString(), "\" ");
                                }
                                else
                                {
                                    int iValue = m_iRecollect;
                                    xml = string.Concat(xml, "to=\"", iValue.ToString(), "\" ");
                                }
                            }
                            xml = string.Concat(xml, " />\r\n");
                        }

                        // SeqVars repeats injections, gas and channel as attributes and adds three
                        // flags. Each flag is "1" when its bit is set in InstanceFlags and "0"
                        // otherwise.
                        xml = string.Concat(xml, "    <SeqVars>\r\n");
                        int iInjection = m_iInjection;
                        xml = string.Concat(xml, "      <Injections value=\"", iInjection.ToString(), "\" />\r\n");
                        xml = string.Concat(xml, "      <SampleGas value=\"", m_sGas, "\" />\r\n");
                        int iChannel = m_iChannel;
                        xml = string.Concat(xml, "      <Channel value=\"", iChannel.ToString(), "\" />\r\n");
                        if (0 != ((int)InstanceFlags & (int)SeqFlags.FirstSeqFlag))
                        {
                            str = "1";
                        }
                        else
                        {
                            str = "0";
                        }
                        xml = string.Concat(xml, "      <SeqFirst value=\"", str, "\" />\r\n");
                        if (0 != ((int)InstanceFlags & (int)SeqFlags.LastSeqFlag))
                        {
                            str = "1";
                        }
                        else
                        {
                            str = "0";
                        }
                        xml = string.Concat(xml, "      <SeqLast value=\"", str, "\" />\r\n");
                        if (0 != ((int)InstanceFlags & (int)SeqFlags.RunFirstFlag))
                        {
                            str = "1";
                        }
                        else
                        {
                            str = "0";
                        }
                        xml = string.Concat(xml, "      <RunFirst value=\"", str, "\" />\r\n");
                        xml = string.Concat(xml, "    </SeqVars>\r\n");
                        xml = string.Concat(xml, "    <ConfigVars>\r\n");
                        // ConfigVars always starts with the carrier gas from the options, followed
                        // by any fields from the local options file.
                        xml = string.Concat(xml, "      <CarrierGas value=\"", m_options.CarrierGas, "\" />\r\n");

                        //parameter map can contain more values from instrument configuration, e.g. TRAPCOLL
                        if (Options.LoadDomDocument(ref dom, m_options.LOCAL_OPTIONS_FILE, false))
                        {
                            // Each Field under Parameters//Frame/FieldRow that has a name and is
                            // not already in mapParameters becomes its own element. A field is
                            // skipped when its Dependency node's Value equals "0". Names already
                            // in the map were written in the Mode section instead.
                            foreach (XmlNode node in dom.FirstChild.SelectNodes("Parameters//Frame/FieldRow/Field"))
                            {
                                bool bSkip = false;

                                xNode = node.SelectSingleNode("Dependency");
                                if (null != xNode)
                                {
                                    bSkip = 0 == string.Compare(xNode.Value, "0");
                                }
                                if (!bSkip)
                                {
                                    xNode = node.Attributes.GetNamedItem("name");
                                    if (null != xNode)
                                    {
                                        sFileName = xNode.Value;
                                        if (!mapParameters.ContainsKey(sFileName))
                                        {
                                            // modePath is overwritten here, which is harmless only
                                            // because the Method and Mode elements have already
                                            // been written; moving them after this loop would
                                            // write config values as the method path.
                                            modePath = string.Empty;

                                            if (mapDefaults.ContainsKey(sFileName))
                                            {
                                                modePath = DynamicParameterDisplay.ExpandEmbeddedFunctions(mapDefaults[sFileName], this, false);
                                            }

                                            // The expanded default, or the empty string when there
                                            // is none, is passed to GetConfigOption as its second
                                            // argument.
                                            modePath = m_options.GetConfigOption(sFileName, modePath);
                                            xml = string.Concat(xml, "      <", sFileName, " value=\"", modePath, "\" />\r\n");
                                        }
                                    }
                                }
                            }
                        }
                        xml = string.Concat(xml, "    </ConfigVars>\r\n");
                        xml = string.Concat(xml, "  </Sample>\r\n");
                        xml = string.Concat(xml, "</XML>\r\n");
                    }

                    return xml;
                }
            }

            /// <summary>
            /// Get the standby command state from the current method.
            /// </summary>
            public string StandbyState
            {
                // Returns a concatenation of Device/Component fragments, one per writable setting
                // in the method's first Method/Step/State node, or the empty string when nothing
                // can be loaded.
                get
                {
                    string state;

                    XmlDocument mod = null;
                    XmlNode xNode;
                    int i;
                    int j;
                    string sDeviceState = null;
                    XmlNodeList xList = null;
                    XmlNodeList xCompList = null;
                    string s = null;
                    string sUsedName = null;
                    string sState = null;
                    xList = null;
                    xCompList = null;
                    sUsedName = null;
                    s = null;
                    sState = null;

                    state = string.Empty;

                    // Loads the configuration on first use; a missing configuration or missing
                    // Modes table gives the empty string.
                    if (null == methodConfig)
                    {
                        SetLocalConfig(sLocalConfig);
                    }

                    bool error = false;

                    if (null == methodConfig)
                    {
                        Tracer.Info("methodConfig = nullptr");
                        error = true;
                        return state;
                    }
                    if (null != methodConfig && null == methodConfig.Modes)
                    {
                        Tracer.Info("methodConfig->Modes = nullptr");
                        error = true;
                        return state;
                    }
                    if (string.IsNullOrEmpty(sMethodMode))
                    {
                        // A null or empty mode is stored as the empty string, so the lookups below
                        // always receive a non-null key.
                        Tracer.Info("sMethodMode was null or Empty"); this.sMethodMode = string.Empty;
                    }
                    // A mode that is neither the standby mode nor a known mode gives the empty
                    // string only when no StandbyMode is configured. Otherwise it falls through
                    // and StandbyMode is used below.
                    if (string.IsNullOrEmpty(sMethodMode) ||
                        0 != string.Compare(sMethodMode, methodConfig.StandbyMode))
                    {
                        if (null != methodConfig && null != methodConfig.Modes && !methodConfig.Modes.ContainsKey(sMethodMode))
                        {
                            Tracer.InfoFormat("methodConfig->Modes does not contain {0}", sMethodMode);
                            error = true;
                        }
                        if (error)
                        {
                            if (null != methodConfig && String.IsNullOrEmpty(methodConfig.StandbyMode))
                            {
                                return state;//there may be no standby state
                            }
                        }
                    }

                    //load XML file as document
                    s = null;
                    // A known mode loads its own file; otherwise the StandbyMode value itself is
                    // used as the file to load.
                    if (methodConfig.Modes.ContainsKey(sMethodMode))
                    {
                        s = methodConfig.Modes[sMethodMode].File;
                    }
                    else
                    {
                        s = methodConfig.StandbyMode;
                    }

                    // mod starts as null, so this always goes through LoadDomDocument, and a
                    // failed load leaves the result empty.
                    if (null != mod || Options.LoadDomDocument(ref mod, s))
                    {
                        xNode = mod.FirstChild.SelectSingleNode("Method/Step/State");
                        if (null != xNode)
                        {
                            xList = xNode.SelectNodes("Device");
                            for (i = 0; i < xList.Count; i++)
                            {
                                // Every Device and Component in the file must carry a name
                                // attribute, because the lookup result is used without a check.
                                sUsedName = xList[i].Attributes.GetNamedItem("name").Value;

                                xCompList = xList[i].SelectNodes("Component");
                                for (j = 0; j < xCompList.Count; j++)
                                {
                                    sState = xCompList[j].Attributes.GetNamedItem("name").Value;

                                    // Only element children of a Component are considered, and any
                                    // with ro="1" are left out as read-only.
                                    xNode = xCompList[j].FirstChild;
                                    while (null != xNode)
                                    {
                                        if (XmlNodeType.Element == xNode.NodeType)
                                        {
                                            bool readonly_;
                                            if (null == xNode.Attributes || null == xNode.Attributes.GetNamedItem("ro"))
                                            {
                                                readonly_ = false;
                                            }
                                            else
                                            {
                                                readonly_ = 0 == string.Compare(xNode.Attributes.GetNamedItem("ro").Value, "1");
                                            }

                                            if (!readonly_ && XmlNodeType.Element == xNode.NodeType)
                                            {
                                                int pos = 0;
                                                // Each writable element is wrapped in its own Device
                                                // and Component pair, so one component with two
                                                // settings yields two fragments.
                                                sDeviceState = string.Concat("<Device name=\"", sUsedName, "\"><Component name=\"", sState, "\">", xNode.OuterXml, "</Component></Device>");
                                                while (true)
                                                {
                                                    // Replaces each "{name}" in turn. Example: "<Pos
                                                    // v=\"{SeqVar_Tube}\"/>" with SeqVar_Tube="4" in
                                                    // mapParameters becomes "<Pos v=\"4\"/>".
                                                    pos = sDeviceState.IndexOf('{', pos);
                                                    if (0 <= pos)
                                                    {
                                                        s = sDeviceState.Substring(pos + 1);
                                                        // Every '{' must have a later '}'. If IndexOf
                                                        // returns -1, Substring throws and the property
                                                        // fails.
                                                        s = s.Substring(0, s.IndexOf('}'));


                                                        // Lookup order: the parameter map first, then the
                                                        // fixed "Sample1" for Sample_Id, then "1" for the
                                                        // listed names (case-insensitive). Any other name is
                                                        // put back with its braces.
                                                        if (mapParameters.ContainsKey(s))
                                                        {
                                                            s = mapParameters[s];
                                                        }
                                                        else if (0 == string.Compare(s, "Sample_Id"))
                                                        {
                                                            s = "Sample1";
                                                        }
                                                        else if (0 == string.Compare(s, "Channel", true) ||
                                                                 0 == string.Compare(s, "Sample_Tray_Id", true) ||
                                                                 0 == string.Compare(s, "Sample_Tube_Id", true) ||
                                                                 0 == string.Compare(s, "Recollection_Tray_Id", true) ||
                                                                 0 == string.Compare(s, "Recollection_Tube_Id", true) ||
                                                                 0 == string.Compare(s, "Injections", true) ||
                                                                 0 == string.Compare(s, "State_Clock", true) ||
                                                                 0 == string.Compare(s, "State_Synchronised", true))
                                                        {
                                                            s = "1";
                                                        }
                                                        else
                                                        {
                                                            s = string.Concat("{", s, "}");
                                                        }

                                                        // The text from the '{' through the first '}' after
                                                        // it is replaced by the resolved value.
                                                        sDeviceState = string.Concat(sDeviceState.Substring(0, pos), s, sDeviceState.Substring(sDeviceState.IndexOf('}', pos) + 1));
                                                        // Moving pos past the inserted text means a kept
                                                        // "{Foo}" or a value containing braces is not
                                                        // scanned again. Example: "{Foo}" found at 10 gives
                                                        // pos 15, just past its '}'.
                                                        pos += s.Length;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                // Fragments are appended in document order, device
                                                // by device and component by component.
                                                state = string.Concat(state, sDeviceState);
                                            }

                                        }
                                        xNode = xNode.NextSibling;
                                    }

                                }
                            }
                        }
                    }

                    return state;
                }
            }

            /// <summary>
            /// Serialise this state to bw.
            /// </summary>
            /// <param name="bw">Binary writer as destination.</param>
            public override void Serialize(BinaryWriter bw, [MarshalAs(UnmanagedType.U1)] Boolean bAll)
            {
                // The write order here must match Deserialize exactly: version, base data,
                // parameter count and pairs, config name, mode, then sequence id.
                VolatileData.LockObject ls = null;
                String s = null;
                ls = null;
                try
                {
                    ls = this.Lock(false);
                    // Format version 2 adds the trailing sequence id; Deserialize reads that field
                    // only when the version is greater than 1.
                    bw.Write(((Int16)2));
                    base.Serialize(bw, bAll);
                    bw.Write(this.mapParameters.Count);
                    foreach (String key in this.mapParameters.Keys)
                    {
                        s = key;
                        bw.Write(s);
                        bw.Write(this.mapParameters[s]);
                    }
                    bw.Write(this.sLocalConfig);
                    bw.Write(this.sMethodMode);
                    String s0;
                    // A null or empty SampleSequenceId is written as the empty string, because
                    // BinaryWriter.Write(string) rejects null.
                    if (string.IsNullOrEmpty(this.SampleSequenceId))
                    {
                        s0 = string.Empty;
                    }
                    else
                    {
                        s0 = this.SampleSequenceId;
                    }
                    bw.Write(s0);
                }
                finally
                {
                    // The lock is released even when a write throws; ls stays null if Lock itself
                    // failed, so Unlock is not called then.
                    if (null != ls)
                    {
                        ls.Unlock();
                    }
                }
            }

            /// <summary>
            /// Deserialise this state from br.
            /// </summary>
            /// <param name="br">Binary reader as source.</param>
            public override void Deserialize(BinaryReader br)
            {
                // Parameters are read into a local dictionary and assigned only at the very end,
                // so LoadDefaults cannot overwrite the stored user values.
                VolatileData.LockObject ls = null;
                ls = null;
                int i;
                Dictionary<string, string> mapParams = null;
                mapParams = new Dictionary<string, string>();
                try
                {
                    ls = this.Lock(true);
                    Int16 version = br.ReadInt16();
                    base.Deserialize(br);
                    i = br.ReadInt32();
                    for (int index = 0; index < i; ++index)
                    {
                        // A duplicate key in the stream makes Add throw, and the lock is still
                        // released by the finally block.
                        mapParams.Add(br.ReadString(), br.ReadString());
                    }
                    this.sLocalConfig = br.ReadString();
                    this.sMethodMode = br.ReadString();
                    // Version 1 streams carry no sequence id, so SampleSequenceId keeps its prior
                    // value.
                    if (version > 1)
                    {
                        SampleSequenceId = br.ReadString();
                    }
                }
                finally
                {
                    if (null != ls)
                    {
                        ls.Unlock();
                    }
                }
                // The steps after the lock rebuild state that is not stored in the stream:
                // localisation, options, and the property, dependency and default tables. They run
                // before SetLocalConfig and LoadDefaults are called.
                if (null == this.localize)
                {
                    this.localize = new Localize(BonanzaTDInstrument.OPT_BASE);
                    this.localize.setLanguage(Norrato.TOFDS.Preferences.Language);
                }
                if (null == this.m_options)
                {
                    this.m_options = Options.GetOptions(BonanzaTDInstrument.OPT_BASE);
                }
                // Any existing configuration object that is IDisposable is disposed before
                // SetLocalConfig is called with the deserialised name.
                if (null != this.methodConfig)
                {
                    IDisposable tmpC;
                    tmpC = this.methodConfig as IDisposable;
                    if (null != tmpC)
                    {
                        tmpC.Dispose();
                    }
                }
                if (null == this.m_mapProperties)
                {
                    this.m_mapProperties = new Dictionary<string, FieldProperties>();
                }
                if (null == this.m_VariableDependencies)
                {
                    this.m_VariableDependencies = new Dictionary<string, VariableDependency>();
                }
                if (null == this.mapDefaults)
                {
                    this.mapDefaults = new Dictionary<string, string>();
                }
                this.SetLocalConfig(this.sLocalConfig);
                this.LoadDefaults(this.sMethodMode, false);
                // Replacing the map last means the deserialised parameters win over anything
                // LoadDefaults just put there.
                this.mapParameters = mapParams;
            }

            /// <summary>
            /// Return a list of items to include in a report based on the current mode.
            /// </summary>
            /// <param name="type">Next sample type.</param>
            /// <param name="samVars">New sample variables to use.</param>
            /// <returns></returns>
            public override List<ListItemHolder> ReportItems(SampleType type, Dictionary<string, string> samVars)
            {
                // Returns an empty list when no configuration loads or the current mode has no
                // report items.
                string s = null;
                s = null;
                List<ListItemHolder> holderList = null;
                if (null == this.methodConfig)
                {
                    this.SetLocalConfig(this.sLocalConfig);
                }
                if (null == this.methodConfig || !this.methodConfig.ReportItems.ContainsKey(this.sMethodMode))
                {
                    return new List<ListItemHolder>();
                }
                // Strings from the mode path are added to the configuration's localisation before
                // translating captions.
                this.methodConfig.localize.addStrings(this.ModePath);
                holderList = new List<ListItemHolder>(this.methodConfig.ReportItems[this.sMethodMode].Count);
                foreach (string index in this.methodConfig.ReportItems[this.sMethodMode])
                {
                    s = index;
                    // Only fields the options mark for reporting are kept. Each caption is the
                    // "auditheader" translation, and the field name is passed twice to translate.
                    if (this.m_options.GetReportOnField(s))
                    {
                        string translate = this.methodConfig.localize.translate("auditheader", s, s);
                        holderList.Add(new ListItemHolder(s, translate));
                    }
                }
                return holderList;
            }

            /// <summary>
            /// Set the allowable status of a variable from a dependency.
            /// </summary>
            /// <param name="name">Variable name.</param>
            /// <param name="bAllow">True if allowed.</param>
            public override void Variable(string sName, [MarshalAs(UnmanagedType.U1)] Boolean bAllow)
            {
                // Records the flag on the matching dependency, if there is one, so later Variables
                // calls evaluate it; the base class is told in every case.
                VariableDependency tmpV;
                if (m_VariableDependencies.TryGetValue(sName, out tmpV))
                {
                    tmpV.Allow = bAllow;
                }
                base.Variable(sName, bAllow);
            }

            /// <summary>
            /// Returns a list of variables that need user entry.
            /// </summary>
            /// <param name="type">Type of next sample.</param>
            /// <param name="vars">Available sample variables.</param>
            /// <returns>List of variables that need user input.</returns>
            public override List<String> Variables(SampleType type, Dictionary<String, String> vars)
            {
                // Puts caller values over mapParameters so that dependency formulas see them, then
                // restores the map. Example: map {A:"1"}, vars {A:"2", B:"x"} gives A="2", B="x"
                // during evaluation, then A="1" with B removed afterwards.
                string sKey;
                string sName = null;
                VariableDependency d = null;
                string s = null;
                string v;
                s = null;
                sName = null;
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (null != vars)
                {
                    foreach (string key in vars.Keys)
                    {
                        sKey = key;
                        if (mapParameters.ContainsKey(sKey))
                        {
                            dict[sKey] = mapParameters[sKey];
                        }
                        else
                        {
                            // A null entry marks a key that was absent before, so the restore step
                            // removes it instead of restoring a value.
                            dict[sKey] = null;
                        }
                        mapParameters[sKey] = vars[sKey];
                    }
                }

                foreach (string key in m_VariableDependencies.Keys)
                {
                    s = key;
                    d = m_VariableDependencies[s];

                    // Only dependencies marked Default or Allow are evaluated. A result of "0" or
                    // "false" disables the variable and any other result enables it.
                    if (d.Default || d.Allow)
                    {
                        sName = "1";
                        if (!string.IsNullOrEmpty(d.DependencyExpr))
                        {
                            try
                            {
                                sName = FormulaInterpreter.ComputeValue(d.DependencyExpr, this, true);
                            }
                            catch (Exception e)
                            {
                                Tracer.Info(e.Message);
                            }
                        }

                        if (sName == "1" || 0 == string.Compare(sName, "true", true))
                        {
                            if (!string.IsNullOrEmpty(d.EnabledExpr))
                            {
                                try
                                {
                                    sName = FormulaInterpreter.ComputeValue(d.EnabledExpr, this, true);
                                }
                                catch (Exception e)
                                {
                                    Tracer.Info(e.Message);
                                }
                            }
                        }

                        if (sName == "0" || 0 == string.Compare(sName, "false", true))
                        {
                            // base.Variable is called directly so that the dependency's own Allow
                            // flag is not changed by formula results, as the override above would
                            // change it.
                            base.Variable(s, false);
                        }
                        else if (d.Default || d.Allow)
                        {
                            base.Variable(s, true);
                        }
                    }
                }

                foreach (string key in dict.Keys)
                {
                    sKey = key;
                    if (null == dict[sKey])
                    {
                        mapParameters.Remove(sKey);
                    }
                    else
                    {
                        mapParameters[sKey] = dict[sKey];
                    }
                }


                //work out hidden variables, as certain parameters may not be visible depending on other selections

                if (m_Variables.Contains("SeqVar_RecollectionType"))
                {
                    // The recollection type is reset to None on every call and taken from vars,
                    // not from mapParameters. Text that is not a number becomes 0, and any other
                    // integer is cast without checking.
                    m_RecollectionType = RecollectionType.None;
                    if (null != vars && vars.ContainsKey("SeqVar_RecollectionType"))
                    {
                        v = null;
                        vars.TryGetValue("SeqVar_RecollectionType", out v);
                        int iTmp = 0;
                        if (!int.TryParse(v, out iTmp))
                        {
                            iTmp = 0;
                        }
                        m_RecollectionType = (RecollectionType)iTmp;
                    }

                    // The override is used here, so the recollection tube's Allow flag follows the
                    // type: it is allowed only for RecollectionType.Tube.
                    Variable("SeqVar_RecollectionTube", RecollectionType.Tube == m_RecollectionType);
                }

                // The base class builds the final list from the permissions set above.
                List<string> varList = base.Variables(type, vars);
                return varList;
            }

            /// <summary>
            /// Return the value of the specified sequence variable
            /// </summary>
            /// <param name="sVarName">Variable name.</param>
            /// <returns></returns>
            public virtual string GetVariableValue(string sVarName)
            {
                // Resolution order: a non-empty map value, then the config option, then a public
                // property of Options, then a property or field of BonanzaConfiguration, then the
                // global setting. A null result becomes the empty string.
                string s = null;
                object o = null;
                System.Reflection.PropertyInfo property;
                System.Reflection.MethodInfo method;
                System.Reflection.FieldInfo data;
                method = null;
                if (null != mapParameters && mapParameters.ContainsKey(sVarName))
                {
                    s = mapParameters[sVarName];
                }
                if (string.IsNullOrEmpty(s))
                {
                    s = m_options.GetConfigOption(sVarName, "N/A");
                    // "N/A" acts as the not-found marker, so a config option whose real value is
                    // "N/A" also falls through to the reflection lookups.
                    if ("N/A" == s)
                    {
                        o = null;
                        bool bFound = false;
                        //check m_options for corresponding attribute
                        property = typeof(Options).GetProperty(sVarName);
                        if (null != property)
                        {
                            method = property.GetGetMethod();
                            if (null != method)
                            {
                                o = method.Invoke(m_options, null);
                                // A property with a getter counts as found even when it returns
                                // null; the field lookup is then skipped and the global setting is
                                // used.
                                bFound = true;
                            }
                        }

                        //check methodConfig for corresponding attribute
                        if (!bFound)
                        {
                            property = typeof(BonanzaConfiguration).GetProperty(sVarName);
                            if (null != property)
                            {
                                method = property.GetGetMethod();
                                if (null != method)
                                {
                                    o = method.Invoke(methodConfig, null);
                                    bFound = true;
                                }
                            }
                        }

                        //check methodConfig for corresponding field
                        if (!bFound)
                        {
                            data = typeof(BonanzaConfiguration).GetField(sVarName);
                            if (null != data)
                            {
                                o = data.GetValue(methodConfig);
                            }
                        }

                        // List values are joined with '|', so ["a","b","c"] gives "a|b|c". An
                        // empty list leaves s as "N/A", which is then returned.
                        if (typeof(List<string>).IsInstanceOfType(o))
                        {
                            List<string> ls = (List<string>)o;
                            if (ls.Count > 0)
                            {
                                s = ls[0];
                                for (int i = 1; i < ls.Count; i++)
                                {
                                    s += "|" + ls[i];
                                }
                            }
                        }
                        else if (null != o)
                        {
                            s = o.ToString();
                        }
                        else
                        {
                            // Used only when reflection produced no value; the setting is cast to
                            // String.
                            s = (String)Norrato.TOFDS.Preferences.GlobalSetting(sVarName);
                        }
                    }
                }
                if (null == s)
                {
                    s = string.Empty;
                }
                return s;
            }

            /// <summary>
            /// Returns the sample ID in the XML.
            /// </summary>
            /// <returns></returns>
            public virtual string GetSampleId()
            {
                string s = "1";
                return s;
            }

            /// <summary>
            /// Returns true if the specified hardware option is installed.
            /// </summary>
            /// <param name="sOption">Option name.</param>
            /// <returns></returns>
            public virtual Boolean IsOptionInstalled(String sOption)
            {
                // Looks through three sources in order: installed options, configuration
                // components, then equipment keys (case-sensitive).
                bool b;
                BonanzaConfiguration.EquipmentClass e = null;
                if (null == methodConfig)
                {
                    SetLocalConfig(sLocalConfig);
                }
                // BinarySearch needs m_installedOptions sorted by the default string comparer. On
                // an unsorted list it can miss options that are present.
                if (0 <= m_installedOptions.BinarySearch(sOption))
                {
                    b = true;
                }
                else if (methodConfig.Components.Contains(sOption))
                {
                    b = true;
                }
                else
                {
                    foreach (BonanzaConfiguration.EquipmentClass e2 in methodConfig.Equipment)
                    {
                        e = e2;
                        if (0 == string.Compare(sOption, e.Key))
                        {
                            return true;
                        }
                    }
                    b = false;
                }
                return b;
            }

            #region Non BonanzaVolatileData implementations to make this compile until QB9 comes along
            public virtual String GetINIFileValue(String sINIFile, String sINISection, String sINIField) {
                throw new NotImplementedException("GetINIFileValue not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual String QueryUser(String sCaption, String sPrompt, String sButtons, String sFields) {
                throw new NotImplementedException("QueryUser not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual String FindVial(String sContainer, String sIndex) {
                throw new NotImplementedException("FindVial not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void ApplyState(String sState) {
                throw new NotImplementedException("ApplyState not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void JumpToState(String sState) {
                throw new NotImplementedException("JumpToState not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void AuditMessage(String sState) {
                throw new NotImplementedException("AuditMessage not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void TagCommands(String sState) {
                throw new NotImplementedException("TagCommands not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void SetVariable(String sVarName, String sVarValue) {
                throw new NotImplementedException("SetVariable not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void RestartSample() {
                throw new NotImplementedException("RestartSample not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void NextSample(String sError) {
                throw new NotImplementedException("NextSample not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void NextState() {
                throw new NotImplementedException("NextState not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }

            public virtual void PauseSample(String sError) {
                throw new NotImplementedException("PauseSample not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }
            public virtual void Warning(String sError) {
                throw new NotImplementedException("Warning not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }
            public virtual void EndSequence(String sError) {
                throw new NotImplementedException("EndSequence not implemented in BonanzaVolatileData IForumlaValueProvider stub.");
            }
            #endregion

            /// <summary>
            /// Disposes of this object.
            /// </summary>
            /// <param name="disposing"></param>
            protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                // On the disposing path the method configuration is released; on the finaliser
                // path it is disposed. The base class is disposed in a finally block, so it runs
                // even if that step throws.
                if (disposing)
                {
                    try
                    {
                        ReleaseMethodConfig();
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
                        DisposeMethodConfig();
                    }
                    finally
                    {
                        base.Dispose(false);
                    }
                }
            }

            public partial class FieldProperties
            {
                /// <summary>
                /// These fields only hold data. Deserialize makes sure the m_mapProperties table
                /// that maps field names to these objects exists.
                /// </summary>
                public string Caption;
                public string Dependency;
                public string enabled;
                public string unit;
                public Type type;
                public double MinimumValue;
                public double MaximumValue;
                public List<string> vals;
                public string ValidationMessage;
                public string FieldDefinition;
                public Boolean Range;
                public List<KeyValuePair<string, string>> Validations;
                public Boolean SequenceVariable;
                public int DecimalPlaces;
            }
        }
    }
}
