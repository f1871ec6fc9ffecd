/*
 * Edits one TD method as a WinForms user control. The selected mode's XML file decides which
 * parameter fields appear, and each field's value is read from and written back to the shared
 * VolatileData in m_objData. Reload is the hub: it rebuilds the mode list, rebuilds the field
 * layout only when the configured mode differs from sCurrentMode, and otherwise just refreshes
 * values. Mode changes, imports and the flow calculator all write config values first and then
 * call Reload. The control is also the IFormulaValueProvider for the mode file's formulas, which
 * decide whether Set flows is enabled and what the split-ratio dialog shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;
using System.Runtime.InteropServices;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class TDMethod : UserControl, IFormulaValueProvider
    {
        /// <summary>
        /// Method data being edited. OnMethodChanged swaps it, and every handler reads and writes
        /// parameter values through it, so it must be set before Reload runs.
        /// </summary>
        private VolatileData m_objData = null;
        private bool m_bReadOnly = false;
        /// <summary>
        /// When true, Reload attaches OnLockToggled to each field and locks any field whose name is
        /// not in the variable list for the current sample type.
        /// </summary>
        private bool m_bMos = false;
        /// <summary>
        /// Mode key whose layout is currently built in the parameter display. Reload compares it
        /// with the configured MethodMode to choose between a full rebuild and a value refresh, and
        /// setting it empty forces a rebuild.
        /// </summary>
        private string sCurrentMode = string.Empty;
        /// <summary>
        /// Used by Sync to create the local config, and by GetVariableValue for config options and
        /// for values read by reflection from its public properties.
        /// </summary>
        private Options m_options = null;
        /// <summary>
        /// Supplies the localizer used for mode and phase captions, the components and equipment
        /// checked by IsOptionInstalled, and the properties and fields that GetVariableValue reads
        /// by reflection.
        /// </summary>
        private BonanzaConfiguration m_methodConfig = null;
        /// <summary>
        /// Searched with BinarySearch in IsOptionInstalled, so it must be sorted with the default
        /// string comparer or lookups can miss entries.
        /// </summary>
        private List<string> m_installedOptions = null;

        /// <summary>
        /// Passed unchanged to the SplitRatioCalculator dialog in OnSetFlowsClick.
        /// </summary>
        private bool m_bIsMFCInstalled = false;
        /// <summary>
        /// Source of StatusUpdate events; rsr detaches OnStatusUpdate from it during disposal.
        /// </summary>
        private MethodEngineWrapper m_methodEngine = null;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox cmbModeList;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.Button btnSetFlows;
        private System.Windows.Forms.Button btnSync;
        private System.Windows.Forms.Panel panelDynData;
        private System.Windows.Forms.ToolTip toolTips;
        /// <summary>
        /// Hosts the dynamic parameter fields built from the mode file, and is the first place
        /// GetVariableValue looks for a value.
        /// </summary>
        private DynamicParameterDisplay m_objParamDisplay;
        /// <summary>
        /// Parallel tables: during import, the value under the name at index n in sMaverickFields
        /// is copied onto the name at the same index in sBonanzaFields. Both arrays must keep the
        /// same length and order.
        /// </summary>
        private static string[] sMaverickFields;
        private static string[] sBonanzaFields;

        /// <summary>
        /// Fills the two name tables once for the type. PurgeTime and DryPurgeTime both map to
        /// DryPurgeTime, so when an imported file has both, the later entry (DryPurgeTime) decides
        /// the value, because the import loop walks the arrays in order.
        /// </summary>
        static TDMethod()
        {
            String[] sVal = null;
            sMaverickFields = new string[]
            {
                "IdleSplit",
                "StandbyFlow",
                "PurgeTime",
                "MinimumCarrierPressure",
                "PurgeTrapInLine",
                "PurgeSplit",
                "PurgeFlow",
                "OvenTemperature1",
                "DesorbTime1",
                "Desorb1Split",
                "Desorb1Flow",
                "OvenTemperature2",
                "DesorbTime2",
                "Desorb2Split",
                "Desorb2Flow",
                "DryPurgeTime",
                "StdInjTime",
                "TrapSplit",
                "TrapHeatRate",
                "FlowPathTemperature"
            };
            sVal = new string[]
            {
                "StandbySplitOn",
                "SplitMFCRateStandby",
                "DryPurgeTime",
                "MinCarrierPressure",
                "TrapInLine",
                "PurgeSplitOn",
                "PurgeSplitMFCFlow",
                "DesorbTemp1",
                "Time1",
                "DesorbSplitOn1",
                "DesorbFlowRate1",
                "DesorbTemp2",
                "Time2",
                "DesorbSplitOn2",
                "DesorbFlowRate2",
                "DryPurgeTime",
                "InjectStandardTime",
                "TrapHeatSplitOn",
                "HeatingRate",
                "FlowPathTemp"
            };
            sBonanzaFields = sVal;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // Loading control
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public void OnControlLoad(object sender, EventArgs e)
        {
            Exception exCaptured = null;
            try
            {
                // Clearing the current mode makes the first Reload always build the field layout,
                // instead of keeping a layout from an earlier mode.
                sCurrentMode = string.Empty;
                Reload();
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }

            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // OnCmbResize
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public void OnCmbResize(object sender, EventArgs e)
        {
            Exception exCaptured = null;
            try
            {
                // Splits the parent's width minus 56 pixels evenly between the combo box and the
                // label. A 406-pixel parent gives each (406 - 56) / 2 = 175 pixels. A missing
                // Parent throws, and that is caught and logged.
                cmbModeList.Width = (cmbModeList.Parent.Width - 56) / 2;
                lblMode.Width = (cmbModeList.Parent.Width - 56) / 2;
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }

            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // OnMethodChanged
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public void OnMethodChanged(object sender, VolatileData objNewVData)
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            try
            {
                // The new data is stored before reloading, so Reload reads the new method
                // whichever thread it runs on. sCurrentMode is left as it is, so a new method with
                // the same mode keeps the layout and only refreshes its values.
                m_objData = objNewVData;
                // The event may arrive on another thread. Invoke runs Reload synchronously on the
                // control's own thread, the only thread allowed to touch its controls.
                if (InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(Reload));
                }
                else
                {
                    Reload();
                }
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }

            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // OnLockToggled
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public void OnLockToggled(object sender, System.EventArgs args)
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            try
            {
                // A field the user has just unlocked is stored as a variable (true), and a locked
                // one is not. Reload applies the same rule in reverse, locking every field that is
                // absent from the variable list.
                Byte bLocked = (byte)(((LockableUserControl)sender).IsLocked ? 0 : 1);
                m_objData.Variable(((LockableUserControl)sender).Key, bLocked != 0);
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }

            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // ReadOnly
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public bool ReadOnly
        {
            // MarshalAs U1 makes the bool cross into native code as a one-byte value, in both the
            // getter and the setter.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
				return m_bReadOnly;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Only the field display, the mode label, the mode list, Import and Set flows
                // follow the read-only flag. Set and Sync keep their own enabled state, and
                // OnStatusUpdate drives the state of Set.
                m_bReadOnly = value;
                m_objParamDisplay.ReadOnly = m_bReadOnly;
                lblMode.Enabled =  !m_bReadOnly;
                cmbModeList.Enabled =  !m_bReadOnly;
                btnImport.Enabled =  !m_bReadOnly;
                btnSetFlows.Enabled =  !m_bReadOnly;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFocus(VolatileData vd)
        {
            // Reports whether vd is the method data this control currently holds. It only compares
            // and moves no focus.
            return (m_objData == vd);
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // Reload method
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public void Reload()
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            String mode_filename = null;
            String old_mode_filename = null;
            ParamField objField = null;
            XmlDocument doc = null;
            XmlNode objTools = null;
            ModeListItem item = null;
            String[] mode_strings = null;
            String selected_mode;
            string final_caption;
            try
            {
                // Detaches the selection handler, so that setting SelectedIndex below does not
                // fire OnSelectedModeChanged, which would write MethodMode and call Reload again.
                // The finally block reattaches it.
                cmbModeList.SelectedIndexChanged -= new EventHandler(OnSelectedModeChanged);
                cmbModeList.Items.Clear();
                // Modes is a '|'-separated list of "key;file" entries, with empty entries dropped,
                // and each entry becomes a ModeListItem. An empty Modes value leaves the combo box
                // empty and mode_filename empty.
                mode_strings = m_objData.GetConfigValue("Modes", "", 1).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                selected_mode = m_objData.GetConfigValue("MethodMode", "", 1);
                mode_filename = string.Empty;
                old_mode_filename = string.Empty;
                for (int i = 0; i < mode_strings.Length; i++)
                {
                    item = new ModeListItem(mode_strings[i]);
                    // Uses the translated caption when translate returns a non-empty one;
                    // otherwise the caption stays the mode key.
                    final_caption = m_methodConfig.localize.translate("mode",item.ModeKey, item.Caption);
                    if (!string.IsNullOrEmpty(final_caption))
                    {
                        item.Caption = final_caption;
                    }
                    cmbModeList.Items.Add(item);
                    // The entry equal to MethodMode supplies the file to load, the selected index
                    // and the label text. The entry equal to sCurrentMode supplies the file whose
                    // localized strings are removed below. Both comparisons are case-sensitive.
                    if(0 == String.Compare(selected_mode, item.ModeKey))
                    {
                        mode_filename = item.File;
                        cmbModeList.SelectedIndex = i;
                        lblMode.Text = Norrato.TOFDS.GlobalObject.Localization.LocalizeString(MsgIds.lblMode_Text, new object[] { item.ToString() });
                    }
                    if (0 == String.Compare(sCurrentMode, item.ModeKey))
                    {
                        old_mode_filename = item.File;
                    }
                }
                // A full rebuild happens only when the configured mode differs from the loaded
                // one. If both are empty, for example on first load with no MethodMode set, the
                // else branch runs and only refreshes whatever fields already exist.
                if (0 != String.Compare(sCurrentMode, selected_mode))
                {
                    // if it's MOS then clear old ParamFields 
                    if (m_bMos)
                    {
                        // Lock handlers are detached from the old fields before Clear, so the
                        // discarded fields stop calling OnLockToggled.
                        foreach (String field in m_objParamDisplay.GetParameterNames())
                        {
                            objField = m_objParamDisplay.findParam(field);
                            if (null != objField)
                            {
                                objField.SetLockHandler(new System.EventHandler(OnLockToggled), false);
                            }
                        }
                    }
                    m_objParamDisplay.Clear();
                    // When no entry matched MethodMode, mode_filename is empty. If loading fails,
                    // the display stays empty, and the steps after this block still run, with doc
                    // possibly null.
                    if (Options.LoadDomDocument(ref doc, mode_filename))
                    {
                        Tracer.InfoFormat("Loading - {0}", new object[] { mode_filename });

                        // remove string for old mode file and add string for new mode file
                        m_methodConfig.localize.removeStrings(old_mode_filename);
                        // The old mode's strings are removed and the new mode's strings added, in
                        // that order, before FromXML builds the fields from the Parameters node.
                        m_methodConfig.localize.addStrings(mode_filename);

                        m_objParamDisplay.FromXML(doc.DocumentElement.SelectSingleNode("Parameters"));
                        Tracer.InfoFormat("{0} - Loaded", new object[] { mode_filename });
                    }
                    // Reloading and SupressUpdate stay set while values are pushed into the
                    // fields. The finally block clears both even when an assignment throws, so the
                    // display is never left with updates suppressed.
                    m_objParamDisplay.Reloading = true;

                    m_objParamDisplay.SupressUpdate = true;
                    try
                    {
                        foreach (String field in m_objParamDisplay.GetParameterNames())
                        {
                            objField = m_objParamDisplay.findParam(field);
                            if (null != objField)
                            {
                                // Each field takes the stored value for its name, and falls back
                                // to its own ResolvedValue when the method holds none.
                                objField.Value = m_objData.GetConfigValue(field, objField.ResolvedValue, 1);
                                if (m_bMos)
                                {
                                    objField.SetLockHandler(new System.EventHandler(OnLockToggled), true);
                                    // A field is locked unless its name is in the variable list
                                    // for the current sample type.
                                    objField.ApplyLock(!m_objData.Variables(m_objData.SampleType, null).Contains(objField.Name));
                                }
                            }
                        }
                    }
                    finally
                    {
                        m_objParamDisplay.SupressUpdate = false;
                        m_objParamDisplay.Reloading = false;
                    }
                    // Dependencies and the forced refresh run only after every value is in place,
                    // so dependent fields see the complete set.
                    m_objParamDisplay.UpdateDependencies();
                    m_objParamDisplay.Refresh(true);

                    if (doc != null)
                    {
                        objTools = doc.DocumentElement.SelectSingleNode("Tools");
                        // A missing Tools node is replaced by a new, childless element that is not
                        // attached to the document. The SetFlows lookup below then yields null,
                        // and the button is hidden.
                        if (null == objTools) objTools = doc.CreateElement("Tools");
                    }
                  
                    // In this layout only Set is visible, moved to the left edge; Import and Sync
                    // are hidden.
                    btnImport.Visible = false;
                    btnSet.Visible = true; btnSync.Visible = false;
                    btnSet.Left = 3; btnSync.Left = 109;

                    // The SetFlows node is kept in the button's Tag. SetFlowsEnabled and
                    // OnSetFlowsClick read their phases from it, and a null Tag hides the button.
                    btnSetFlows.Tag = objTools == null ? null : objTools.SelectSingleNode("SetFlows");
                    btnSetFlows.Visible =  null != btnSetFlows.Tag;
                    SetFlowsEnabled();
                    // Recorded last, so if any step above throws, sCurrentMode keeps the old mode
                    // and the next Reload attempts the full rebuild again.
                    sCurrentMode = selected_mode;
                }
                else
                {
                    // Same mode: the layout and lock handlers stay. Only field values and lock
                    // states are refreshed from m_objData.
                    foreach (String field in m_objParamDisplay.GetParameterNames())
                    {
                        objField = m_objParamDisplay.findParam(field);
                        if (null != objField)
                        {
                            objField.Value = m_objData.GetConfigValue(field, objField.ResolvedValue, 1);
                            if (m_bMos)
                            {
                                objField.ApplyLock(!m_objData.Variables(m_objData.SampleType, null).Contains(objField.Name));
                            }
                        }
                    }
                    m_objParamDisplay.UpdateDependencies();
                    m_objParamDisplay.Refresh(true);
                    SetFlowsEnabled();
                }
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            finally
            {
                // Reattached in finally, so mode selection keeps working even after a failure
                // anywhere in Reload.
                cmbModeList.SelectedIndexChanged += new EventHandler(OnSelectedModeChanged);
            }

            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Returns true when any key in mapFields contains "FlowRate", for example
        /// "DesorbFlowRate1". A null or empty map gives false. An exception during the scan is
        /// logged and false is returned, and the finally block logs the epilogue on every path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMFCInstalled(ref Dictionary<String, object> mapFields)
        {
            Tracer.FunctionPrologue();
            String fieldName = null;
            bool bCustomFlowInstalled = false;
            Exception exCaptured = null;
            bool isMFC =false;

            try
            {
                if (null != mapFields && mapFields.Count > 0)
                {
                    foreach (String sKey in mapFields.Keys)
                    {
                        fieldName = sKey;
                        if (!string.IsNullOrEmpty(fieldName) && fieldName.Contains("FlowRate"))
                        {
                            bCustomFlowInstalled = true;
                            break;
                        }
                    }
                }
                return (bCustomFlowInstalled);
            }
            catch (Exception ex)
            {
                exCaptured = ex;
                Tracer.Exception(exCaptured);
            }
            finally
            {
                Tracer.FunctionEpilogue();
            }

            return isMFC;
        }

        /// <summary>
        /// Enables Set flows when at least one Phase under the SetFlows node in Tag offers a flow
        /// to set. Per phase, a TubeTrap node enables it unless its Condition formula yields "0" or
        /// "false" (any case), and a TubeSplit Condition, checked only after TubeTrap passed, can
        /// turn it back off. If the phase is still off, a TrapSplit node gets the same test. With
        /// no Tag, or no passing phase, the button is disabled.
        /// </summary>
        private void SetFlowsEnabled()
        {
            XmlNode objCondition = null;
            XmlNode objSubNode = null;
            string result;

            if (null != btnSetFlows.Tag)
            {
                foreach (XmlNode phase in ((XmlNode)btnSetFlows.Tag).SelectNodes("Phase"))
                {
                    bool bEnableSplitRatioCalulator = false;

                    objSubNode = phase.SelectSingleNode("TubeTrap");
                    if (null != objSubNode)
                    {
                        bEnableSplitRatioCalulator = true;
                        objCondition = objSubNode.SelectSingleNode("Condition");
                        if (null != objCondition)
                        {
                            // Any result other than "0" or "false", including an empty string,
                            // counts as true. Formula evaluation is not guarded here, so an
                            // exception from it propagates to the calling handler.
                            result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                            bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                        }
                        if (bEnableSplitRatioCalulator)
                        {
                            objSubNode = phase.SelectSingleNode("TubeSplit");
                            if (null != objSubNode)
                            {
                                objCondition = objSubNode.SelectSingleNode("Condition");
                                if (null != objCondition)
                                {
                                    result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                                    bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                                }
                            }
                        }
                    }
                    // Example: a TubeTrap Condition yielding "0" together with a TrapSplit node
                    // that has no Condition still enables the button through this branch.
                    if (!bEnableSplitRatioCalulator)
                    {
                        objSubNode = phase.SelectSingleNode("TrapSplit");
                        if (null != objSubNode)
                        {
                            bEnableSplitRatioCalulator = true;
                            objCondition = objSubNode.SelectSingleNode("Condition");
                            if (null != objCondition)
                            {
                                result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                                bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                            }
                        }
                    }

                    if (bEnableSplitRatioCalulator)
                    {
                        // Stops at the first phase that qualifies; later phases are not evaluated.
                        btnSetFlows.Enabled = true;
                        return;
                    }
                }
            }
            btnSetFlows.Enabled = false;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // OnValueChanged method
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        private void OnValueChanged(object sender, DPDValueChangedEventArgs args)
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            try
            {
                // Writes the field's resolved value back under the field's name. Dependencies and
                // the Set flows state are then re-evaluated, because conditions read values
                // through GetVariableValue, which looks in the display first.
                m_objData.SetConfigValue(args.Field, m_objParamDisplay.findParam(args.Field).ResolvedValue, 1);

                m_objParamDisplay.UpdateDependencies();
                m_objParamDisplay.Refresh();
                SetFlowsEnabled();
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        // SelectedModeChanged method
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        private void OnSelectedModeChanged(object sender, EventArgs e)
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            try
            {
                // Storing the new key in MethodMode before Reload makes Reload see a mode
                // different from sCurrentMode and rebuild the layout. A null SelectedItem throws,
                // and that is caught and logged.
                m_objData.SetConfigValue("MethodMode", ((ModeListItem)cmbModeList.SelectedItem).ModeKey, 1);
                Reload();
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Builds one list per Phase with up to three flows: TubeTrap, TubeSplit and TrapSplit.
        /// Each has a default caption and key, which the node's caption attribute and Key child
        /// replace, a starting value read through GetVariableValue, and an Enabled formula. Phases
        /// that yield no flows are left out, and if none remain no dialog is shown. When the dialog
        /// closes with OK, every value it returns is written back and Reload refreshes the display.
        /// </summary>
        private void OnSetFlowsClick(object sender, EventArgs e)
        {
            XmlNode objCondition = null;
            List<SplitRatioCalculator.RatioVariable> ratioVariableArray;
            string fieldKey, caption, phaseCaption;
            int index;
            XmlNodeList nodeArray = null;
            XmlNode objSubNode = null;
            List<KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>> summary = null;
            XmlNode objAttribute;
            string result,value;
            List<SplitRatioCalculator.RatioVariable[]> equations;
            SplitRatioCalculator.RatioVariable[] equation;
            SplitRatioCalculator.RatioVariable ratioVariable;

            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            try
            {
                if (null == btnSetFlows.Tag)
                {
                    // The early exit logs the epilogue itself, because returning here skips the
                    // one at the end.
                    Tracer.FunctionEpilogue();
                    return;
                }
                nodeArray = ((XmlNode)btnSetFlows.Tag).SelectNodes("Phase");
                summary = new List<KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>>(nodeArray.Count);
                foreach (XmlNode phase in nodeArray)
                {
                    ratioVariableArray = new List<SplitRatioCalculator.RatioVariable>(3);

                    bool bEnableSplitRatioCalulator = false;

                    // Unlike SetFlowsEnabled, the TubeSplit and TrapSplit blocks below are tested
                    // on their own rather than depending on TubeTrap, so a phase can list any
                    // combination of the three flows.
                    objSubNode = phase.SelectSingleNode("TubeTrap");
                    if (null != objSubNode)
                    {
                        bEnableSplitRatioCalulator = true;
                        objCondition = objSubNode.SelectSingleNode("Condition");
                        if (null != objCondition)
                        {
                            result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                            bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                        }
                        if (bEnableSplitRatioCalulator)
                        {
                            caption = "Trap flow during tube desorb";
                            fieldKey = "DesorbFlowRate1";
                            double val = 0;
                            bool bEnabled = true;
                            objSubNode = phase.SelectSingleNode("TubeTrap");
                            if (null != objSubNode)
                            {
                                objAttribute = objSubNode.Attributes.GetNamedItem("caption");
                                if (null != objAttribute)
                                {
                                    caption = objAttribute.Value;
                                }
                            }
                            objSubNode = phase.SelectSingleNode("TubeTrap/Key");
                            if (null != objSubNode)
                            {
                                fieldKey = objSubNode.InnerText;
                            }

                            value = GetVariableValue(fieldKey);

                            // An empty or non-numeric value, parsed in the current culture, starts
                            // the flow at 1. "12.5" gives 12.5, and "N/A" gives 1.
                            if (!double.TryParse(value, out val))
                            {
                                val = 1;
                            }
                            objSubNode = phase.SelectSingleNode("TubeTrap/Enabled");
                            if (null != objSubNode)
                            {
                                result = FormulaInterpreter.ComputeValue(objSubNode.InnerText, this, true);
                                // Enabled defaults to true. A formula yielding "0" or "false"
                                // passes the flow to the dialog as disabled rather than leaving it
                                // out.
                                bEnabled = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                            }
                            // The caption, whether the default or the attribute's, serves both as
                            // the translation key and as its fallback.
                            caption = m_methodConfig.localize.translate("phasecaption", caption, caption);
                            ratioVariableArray.Add(new SplitRatioCalculator.RatioVariable(caption, fieldKey, val, bEnabled, SplitRatioCalculator.FieldTypes.TubeTrap));
                        }
                    }

                    objSubNode = phase.SelectSingleNode("TubeSplit");
                    if (null != objSubNode)
                    {
                        bEnableSplitRatioCalulator = true;
                        objCondition = objSubNode.SelectSingleNode("Condition");
                        if (null != objCondition)
                        {
                            result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                            bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                        }
                        if (bEnableSplitRatioCalulator)
                        {
                            caption = "Split flow during tube desorb";
                            // Same steps as the TubeTrap block, with this default caption and key
                            // and the TubeSplit field type.
                            fieldKey = "DesorbSplitFlowRate1";
                            double val = 0;
                            bool bEnabled = true;

                            objSubNode = phase.SelectSingleNode("TubeSplit");
                            if (null != objSubNode)
                            {
                                objAttribute = objSubNode.Attributes.GetNamedItem("caption");
                                if (null != objAttribute)
                                {
                                    caption = objAttribute.Value;
                                }
                            }
                            objSubNode = phase.SelectSingleNode("TubeSplit/Key");
                            if (null != objSubNode)
                            {
                                fieldKey = objSubNode.InnerText;
                            }
                            value = GetVariableValue(fieldKey); 
                            if (!double.TryParse(value, out val))
                            {
                                val = 1;
                            }
                            objSubNode = phase.SelectSingleNode("TubeSplit/Enabled");
                            if (null != objSubNode)
                            {
                                result = FormulaInterpreter.ComputeValue(objSubNode.InnerText, this, true);
                                bEnabled = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                            }
                            caption = m_methodConfig.localize.translate("phasecaption", caption, caption);
                            ratioVariableArray.Add(new SplitRatioCalculator.RatioVariable(caption, fieldKey, val, bEnabled, SplitRatioCalculator.FieldTypes.TubeSplit));
                        }
                    }
                    objSubNode = phase.SelectSingleNode("TrapSplit");
                    if (null != objSubNode)
                    {
                        bEnableSplitRatioCalulator = true;
                        objCondition = objSubNode.SelectSingleNode("Condition");
                        if (null != objCondition)
                        {
                            result = FormulaInterpreter.ComputeValue(objCondition.InnerText, this, true);
                            bEnableSplitRatioCalulator = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                        }
                        if (bEnableSplitRatioCalulator)
                        {
                            caption = "Split flow during trap desorb";
                            // Same steps again for TrapSplit, which the dialog receives as a
                            // TrapSplit field type.
                            fieldKey = "TrapHeatFlowRate";
                            double val = 0;
                            bool bEnabled = true;
                            objSubNode = phase.SelectSingleNode("TrapSplit");
                            if (null != objSubNode)
                            {
                                objAttribute = objSubNode.Attributes.GetNamedItem("caption");
                                if (null != objAttribute)
                                {
                                    caption = objAttribute.Value;
                                }
                            }
                            objSubNode = phase.SelectSingleNode("TrapSplit/Key");
                            if (null != objSubNode)
                            {
                                fieldKey = objSubNode.InnerText;
                            }

                            value = GetVariableValue(fieldKey);
                            if (!double.TryParse(value, out val))
                            {
                                val = 1;
                            }
                            objSubNode = phase.SelectSingleNode("TrapSplit/Enabled");
                            if (null != objSubNode)
                            {
                                result = FormulaInterpreter.ComputeValue(objSubNode.InnerText, this, true);
                                bEnabled = (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true));
                            }
                            caption = m_methodConfig.localize.translate("phasecaption", caption, caption);
                            ratioVariableArray.Add(new SplitRatioCalculator.RatioVariable(caption, fieldKey, val, bEnabled, SplitRatioCalculator.FieldTypes.TrapSplit));
                        }
                    }
                    // A phase enters the summary only if at least one of its flows passed its
                    // condition. Its caption defaults to "TD flows" when the Caption child is
                    // missing or empty.
                    if (0 < ratioVariableArray.Count)
                    {
                        phaseCaption = "TD flows";
                        objSubNode = phase.SelectSingleNode("Caption");
                        if (null != objSubNode && !String.IsNullOrEmpty(objSubNode.InnerText))
                        {
                            phaseCaption = objSubNode.InnerText;
                        }
                        phaseCaption = m_methodConfig.localize.translate("phasecaption", phaseCaption, phaseCaption);

                        KeyValuePair<string, SplitRatioCalculator.RatioVariable[]> sample = new KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>(phaseCaption, ratioVariableArray.ToArray());
                        summary.Add(sample);
                    }
                }

                if (0 < summary.Count)
                {
                    bool status = false;

                    // SingleTrapSplit is a formula directly under the SetFlows node. Only a result
                    // other than "0" or "false" sets the flag passed to the dialog, and a missing
                    // node leaves the flag false.
                    objSubNode = ((XmlNode)btnSetFlows.Tag).SelectSingleNode("SingleTrapSplit");
                    if (null != objSubNode)
                    {
                        result = FormulaInterpreter.ComputeValue(objSubNode.InnerText, this, true);
                        if (0 != string.Compare(result, "0") && 0 != string.Compare(result, "false", true))
                        {
                            status = true;
                        }
                    }

                    SplitRatioCalculator objCalc = new SplitRatioCalculator(summary, status, 5d,this,m_bIsMFCInstalled);
                    if (DialogResult.OK == objCalc.ShowDialog(this))
                    {
                        equations = objCalc.SampleStages;
                        foreach (SplitRatioCalculator.RatioVariable[] temp in equations)
                        {
                            equation = temp;
                            for (index = 0; index < equation.Length; ++index)
                            {
                                ratioVariable = equation[index];
                                double valueNumber = ratioVariable.Value;
                                // Each returned value is stored with double.ToString in the
                                // current culture, the same culture TryParse used when the value
                                // was read.
                                m_objData.SetConfigValue(ratioVariable.Key, valueNumber.ToString(), 1);
                            }
                        }
                        // MethodMode is unchanged here, so Reload only refreshes values.
                        Reload();
                    }
                    objCalc.Dispose();
                }
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Reads a .mth file as INI-style text. Lines starting with ';' are skipped, '[name]' lines
        /// set the section, and 'key=value' lines inside [UnityMethod] are collected with trimmed
        /// keys and values. Files whose OperatingMode is "Standard Two Stage" are first translated
        /// to Bonanza names. The OperatingMode must match the Mode part of an entry in the mode
        /// list; that entry becomes MethodMode and the other values are copied in.
        /// </summary>
        private void OnImportClick(object sender, System.EventArgs e)
        {
            Tracer.FunctionPrologue();
            OpenFileDialog fd = null;
            Dictionary<string, string> options = null;
            int i;
            string section = null;
            string[] lines = null;
            int index;
            Exception exCaptured = null;
            String opt = null, val = null;

            try
            {
                fd = new OpenFileDialog();
                fd.Filter = "Maverick Methods|*.mth";
                fd.Multiselect = false;
                if (DialogResult.OK == fd.ShowDialog(this.FindForm()))
                {
                    if (System.IO.File.Exists(fd.FileName))
                    {
                        options = new Dictionary<string, string>();
                        section = string.Empty;
                        // Splitting on "\n" alone leaves a trailing '\r' on CRLF lines. Trim
                        // removes it from keys and values, and section names are cut at ']', so
                        // both line-ending styles parse alike.
                        lines = System.IO.File.ReadAllText(fd.FileName).Split(new string[] { "\n" },StringSplitOptions.RemoveEmptyEntries);

                        for (i = 0; i < lines.Length; ++i)
                        {
                            if (lines[i].StartsWith(";"))
                            {
                                continue;
                            }
                            if (lines[i].StartsWith("["))
                            {
                                section = string.Empty;
                                index = lines[i].IndexOf(']');
                                if (0 <= index)
                                {
                                    // "[UnityMethod]" gives "UnityMethod". A header with no ']'
                                    // clears the section, so the keys that follow it are ignored.
                                    section = lines[i].Substring(1, index - 1);
                                }
                            }
                            else if (0 == string.Compare(section, "UnityMethod"))
                            {
                                index = lines[i].IndexOf('=');
                                if (0 <= index)
                                {
                                    opt = lines[i].Substring(0, index).Trim();
                                    val = lines[i].Substring(index + 1).Trim();
                                    // Add throws on a repeated key, which aborts the whole import
                                    // through the catch below. Lines before the first header, and
                                    // lines without '=', are ignored.
                                    options.Add(opt, val);
                                }
                            }
                        }
                        // check if it's from Maverick
                        if (options.ContainsKey("OperatingMode") && 0 == string.Compare(options["OperatingMode"], "Standard Two Stage"))
                        {
                            // Maverick identifies Mode 2 as "Standard Two Stage" which must be replaced with the corresponding Bonanza value
                            options["OperatingMode"] = "2-3 Stage Desorb";

                            // Example: PurgeTrapInLine=True produces TrapInLine=1, and
                            // IdleSplit=false produces StandbySplitOn=0; any other value is copied
                            // as it is. The Maverick keys also remain in options.
                            for (index = 0; index < sMaverickFields.Length; ++index)
                            {
                                if (options.ContainsKey(sMaverickFields[index]))
                                {
                                    if (!options.ContainsKey(sBonanzaFields[index])) options.Add(sBonanzaFields[index], "");
                                    // Maverick uses the literal "True"/"False" for on/off field values
                                    if (0 == String.Compare(options[sMaverickFields[index]], "true", true))
                                    {
                                        options[sBonanzaFields[index]] = "1";
                                    }
                                    else if (0 == String.Compare(options[sMaverickFields[index]], "false", true))
                                    {
                                        options[sBonanzaFields[index]] = "0";
                                    }
                                    else
                                    {
                                        options[sBonanzaFields[index]] = options[sMaverickFields[index]];
                                    }
                                }
                            }
                            // Maverick has different formatting for StdInjectType field than Bonanza T
                            if (options.ContainsKey("DryPurgeOrStdInj"))
                            {
                                if (!options.ContainsKey("StdInjectType")) options.Add("StdInjectType", "");
                                // "None" maps to "Std. Inject Inactive", "Dry Purge" stays "Dry
                                // Purge", and any other value, empty included, maps to "Inject
                                // Standard".
                                if (0 == String.Compare(options["DryPurgeOrStdInj"], "None"))
                                {
                                    options["StdInjectType"] = "Std. Inject Inactive";
                                }
                                else if (0 == String.Compare(options["DryPurgeOrStdInj"], "Dry Purge"))
                                {
                                    options["StdInjectType"] = "Dry Purge";
                                }
                                else
                                {
                                    options["StdInjectType"] = "Inject Standard";
                                }
                            }
                        }
                        // Without OperatingMode an invalid-file message is shown and nothing is
                        // written.
                        if (!options.ContainsKey("OperatingMode"))
                        {
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ErrorInvalidFile,
                            new object[0]);
                        }
                        else
                        {
                            for (i = -1, i = 0; i < cmbModeList.Items.Count; ++i)
                            {
                                // Compares against the Mode part of each entry, the text after the
                                // first '.' in its key, so "2-3 Stage Desorb" matches a key like
                                // "Std.2-3 Stage Desorb". When nothing matches, i ends equal to
                                // Items.Count.
                                if (0 == String.Compare(((ModeListItem)cmbModeList.Items[i]).Mode, options["OperatingMode"]))
                                {
                                    break;
                                }
                            }
                            // check if selected operating mode for this import file does not exist for current bonanzaT unit
                            if (i >= cmbModeList.Items.Count)
                            {
                                Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ErrorIncompatibleFile,
                                new object[0]);
                            }
                            else
                            {
                                // MethodMode is written before the other values, so the following
                                // GetConfigValue checks and the Reload see the imported mode.
                                m_objData.SetConfigValue("MethodMode", ((ModeListItem)cmbModeList.Items[i]).ModeKey, 1);
                                foreach (String opts in options.Keys)
                                {
                                    // Only keys that the method already holds with a non-empty
                                    // value are overwritten, so unknown names, including the
                                    // original Maverick ones, are dropped.
                                    if (!String.IsNullOrEmpty(m_objData.GetConfigValue(opts, null, 1)))
                                    {
                                        m_objData.SetConfigValue(opts, options[opts], 1);
                                    }
                                }
                                // Clearing sCurrentMode forces the full rebuild even when the
                                // imported mode equals the current one.
                                sCurrentMode = string.Empty;
                                Reload();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }

            Tracer.FunctionEpilogue();
        }


        private void OnSetClick(object sender, System.EventArgs e)
        {
            Tracer.FunctionPrologue();
            ToolStripMenuItem item = null;
            Exception exCaptured = null;

            try
            {
                // The method data travels in the Tag of a throwaway menu item, which is passed as
                // the sender to the instrument's static save handler.
                item = new ToolStripMenuItem();
                item.Tag = m_objData;
                BonanzaTDInstrument.OnSaveMethodToTDClick(item, new EventArgs() );
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }

            Tracer.FunctionEpilogue();
        }

        private void OnSyncClick(object _sender, EventArgs _e)
        {
            Tracer.FunctionPrologue();
            Exception exCaptured = null;
            String fileName = null;
            Dictionary<String, object> fields = null;

            try
            {
                fields = null;
                // Builds a local configuration with an empty first argument and a null field map,
                // then hands the returned file name to the data. The cast throws
                // InvalidCastException when m_objData is not a BonanzaVolatileData, and that is
                // caught and logged.
                fileName = m_options.CreateLocalConfig("", ref fields);
                ((BonanzaTDInstrument.BonanzaVolatileData)m_objData).SetLocalConfig(fileName);
            }
            catch (Exception ex)
            {
                exCaptured = ex;
            }
            if (exCaptured != null)
            {
                Tracer.Exception(exCaptured);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnStatusUpdate(object sender, StatusUpdateEventArgs args)
        {
            try
            {
                // Events without a non-null QueueStatus entry are ignored.
                if (args.StatusMap.ContainsKey("QueueStatus") && args.StatusMap["QueueStatus"] != null)
                {
                    if (btnSet.InvokeRequired)
                    {
                        // Re-posts the same event to the UI thread, where the nested call takes
                        // the else branch.
                        btnSet.Invoke(new StatusUpdateEventHandler(OnStatusUpdate), new object[] { sender, args });
                    }
                    else
                    {
                        // Set is enabled only for the exact text "Idle"; any other queue status
                        // disables it.
                        if (args.StatusMap["QueueStatus"].ToString() == "Idle")
                        {
                            this.btnSet.Enabled = true;
                        }
                        else
                        {
                            this.btnSet.Enabled = false;
                        }
                        this.btnSet.Invalidate();
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Exception(e);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        //
        //  IFormulaValueProvider
        //
        ///////////////////////////////////////////////////////////////////////////////////////////
        public virtual string GetVariableValue(string sVarName)
        {
            // Resolves sVarName by falling through sources until one gives a non-empty string: the
            // parameter display, the method config, then the Options config option. After that it
            // tries, by reflection, a public property of Options, then a public property or public
            // field of BonanzaConfiguration, and last Preferences.GlobalSetting. The result is
            // never null.
            string value = null;
            Object resolved = null;
            System.Reflection.MethodInfo objGetMethod = null;
            System.Reflection.PropertyInfo objPropInfo = null;

            value = m_objParamDisplay.GetVariableValue(sVarName);
            if (string.IsNullOrEmpty(value))
            {
                value = m_objData.GetConfigValue(sVarName, string.Empty, 1);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = m_options.GetConfigOption(sVarName, "N/A");
                // Reflection runs only when GetConfigOption returns the "N/A" default. If it
                // returns an empty string instead, that empty string becomes the result.
                if ("N/A" == value)
                {
                    resolved = null;
                    objPropInfo = (typeof(Options)).GetProperty(sVarName);
                    objGetMethod = (null != objPropInfo) ? objPropInfo.GetGetMethod() : null;
                    if (null != objGetMethod)
                    {
                        resolved = objGetMethod.Invoke(m_options, null);
                    }
                    else
                    {
                        objPropInfo = (typeof(BonanzaConfiguration)).GetProperty(sVarName);
                        objGetMethod = (null != objPropInfo) ? objPropInfo.GetGetMethod() : null;
                        if (null != objGetMethod)
                        {
                            resolved = objGetMethod.Invoke(m_methodConfig, null);
                        }
                        else
                        {
                            System.Reflection.FieldInfo objFieldInfo = (typeof(BonanzaConfiguration)).GetField(sVarName);
                            if (null != objFieldInfo)
                            {
                                resolved = objFieldInfo.GetValue(m_methodConfig);
                            }
                        }
                    }
                    // A List<string> is joined with '|', so ["A","B","C"] gives "A|B|C". An empty
                    // list leaves value at "N/A", and "N/A" is what gets returned.
                    if (typeof(List<string>).IsInstanceOfType(resolved))
                    {
                        List<string> list = (List<string>)resolved;
                        if (0 < list.Count)
                        {
                            value = list[0];
                            for (int index = 1; index < list.Count; ++index)
                            {
                                value += string.Format("|{0}", list[index]);
                            }
                        }
                    }
                    else if (null != resolved)
                    {
                        value = resolved.ToString();
                    }
                    else
                    {
                        // Preferences is consulted only when no property or field matched, or the
                        // one that matched returned null.
                        value = Preferences.GlobalSetting(sVarName);
                    }
                }
            }
            // A null from any source becomes an empty string.
            if (null == value)
            {
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Get sample id corresponding to the $SampleID$ method parameter
        /// </summary>
        /// <returns>Always "1" for a method being edited.</returns>
        public virtual string GetSampleId()
        {
            string value = "1";
            return value;
    
        }

        /// <summary>
        /// Check if a GC option is installed matching a string
        /// </summary>
        /// <param name="sOption">String uniquely identifying the expected option.</param>
        /// <returns>true if the option is installed.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOptionInstalled(string sOption)
        {
            // BinarySearch gives a non-negative index only when the option is found, and it
            // depends on m_installedOptions being sorted. Components are checked next, then
            // equipment keys.
            if (0 <= m_installedOptions.BinarySearch(sOption))
            {
                return true;
            }
            else if (m_methodConfig.Components.Contains(sOption))
            {
                return true;
            }
            else
            {
                // String.Compare without options is case-sensitive, so "oven" does not match an
                // equipment key "Oven".
                foreach (BonanzaConfiguration.EquipmentClass eq in m_methodConfig.Equipment)
                {
                    if (0 == String.Compare(sOption, eq.Key))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// These provider members throw NotImplementedException, so a formula that reaches one of
        /// them while this control is the provider gets that exception instead of a value.
        /// </summary>
        public virtual string GetINIFileValue(string sINIFile, string sINISection, string sINIField) { throw new NotImplementedException("GetINIFileValue not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual string QueryUser(string sCaption, string sPrompt, string sButtons, string sFields) { throw new NotImplementedException("QueryUser not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual string FindVial(string sContainer, string sIndex) { throw new NotImplementedException("FindVial not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void ApplyState(string sState) { throw new NotImplementedException("ApplyState not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void JumpToState(string sState) { throw new NotImplementedException("JumpToState not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void AuditMessage(string sState) { throw new NotImplementedException("AuditMessage not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void TagCommands(string sState) { throw new NotImplementedException("TagCommands not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void SetVariable(string sVarName, string sVarValue) { throw new NotImplementedException("SetVariable not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void RestartSample() { throw new NotImplementedException("RestartSample not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void NextSample(string sError) { throw new NotImplementedException("NextSample not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void NextState() { throw new NotImplementedException("NextState not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void PauseSample(string sError) { throw new NotImplementedException("PauseSample not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void Warning(string sError) { throw new NotImplementedException("Warning not implemented in TDMethod IForumlaValueProvider stub."); }
        public virtual void EndSequence(string sError) { throw new NotImplementedException("EndSequence not implemented in TDMethod IForumlaValueProvider stub."); }

        //////////////////////////////////////////////////////////////////
        //
        // rsr
        //
        //////////////////////////////////////////////////////////////////
		private void rsr()
        {
            // Detaches OnStatusUpdate so the engine no longer calls into the disposed control,
            // then disposes the designer components, which include the tooltip.
            m_methodEngine.StatusUpdate -= new StatusUpdateEventHandler(OnStatusUpdate);
            if (components != null) components.Dispose();
        }

        /// <summary>
        /// Positions set here are only starting values: Import starts hidden, and Reload later
        /// moves Set to x=3 and Sync to x=109.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDynData = new System.Windows.Forms.Panel();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbModeList = new System.Windows.Forms.ComboBox();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnSet = new System.Windows.Forms.Button();
            this.btnSync = new System.Windows.Forms.Button();
            this.btnSetFlows = new System.Windows.Forms.Button();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.panelDynData.SuspendLayout();
            this.SuspendLayout();
            //
            // panelDynData
            //
            this.panelDynData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelDynData.AutoScroll = true;
            this.panelDynData.Location = new System.Drawing.Point(3, 21);
            this.panelDynData.Name = "panelDynData";
            this.panelDynData.Size = new System.Drawing.Size(400, 372);
            //
            // lblMode
            //
            this.lblMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblMode.AutoSize = false;
            this.lblMode.Location = new System.Drawing.Point(16, 1);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(171, 18);
            this.lblMode.Text = "Mode:*";
            //
            // cmbModeList
            //
            this.cmbModeList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cmbModeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbModeList.FormattingEnabled = true;
            this.cmbModeList.Location = new System.Drawing.Point(16, 0);
            this.cmbModeList.Name = "cmbModeList";
            this.cmbModeList.Size = new System.Drawing.Size(171, 21);
            //
            // btnImport
            //
            this.btnImport.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnImport.Location = new System.Drawing.Point(3, 396);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(100, 23);
            this.btnImport.TabIndex = 0;
            this.btnImport.Text = "Import*";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.OnImportClick);
            this.btnImport.Visible = false;
            //
            // btnSet
            //
            this.btnSet.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSet.Location = new System.Drawing.Point(73, 396);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(100, 23);
            this.btnSet.TabIndex = 0;
            this.btnSet.Text = "Set*";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.OnSetClick);
            //
            // btnSync
            //
            this.btnSync.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSync.Location = new System.Drawing.Point(173, 396);
            this.btnSync.Name = "btnSync";
            this.btnSync.Size = new System.Drawing.Size(100, 23);
            this.btnSync.TabIndex = 0;
            this.btnSync.Text = "Sync*";
            this.btnSync.UseVisualStyleBackColor = true;
            this.btnSync.Click += new System.EventHandler(this.OnSyncClick);
            //
            // btnSetFlows
            //
            this.btnSetFlows.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnSetFlows.Location = new System.Drawing.Point(273, 396);
            this.btnSetFlows.Name = "btnSetFlows";
            this.btnSetFlows.Size = new System.Drawing.Size(130, 23);
            this.btnSetFlows.TabIndex = 0;
            this.btnSetFlows.Text = "Set flows*";
            this.btnSetFlows.UseVisualStyleBackColor = true;
            this.btnSetFlows.Click += new System.EventHandler(this.OnSetFlowsClick);
            //
            // TDMethod
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnSetFlows);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.btnSync);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.cmbModeList);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.panelDynData);
            this.Name = "TDMethod";
            this.Size = new System.Drawing.Size(406, 420);
            this.Text = "TD Method*";
            this.panelDynData.ResumeLayout(false);
            this.panelDynData.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The try/finally makes base disposal run even if rsr throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    rsr();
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

        /// <summary>
        /// Parses one Modes entry "key;file". "Main.Desorb;desorb.xml" gives ModeKey "Main.Desorb",
        /// File "desorb.xml", Mode "Desorb" (the second '.'-separated part) and Caption
        /// "Main.Desorb" until Reload replaces it with a translation. Text after a second ';' is
        /// ignored. An entry without ';' makes the constructor throw, which ends Reload's list
        /// building through its catch.
        /// </summary>
        public class ModeListItem
        {
            public String Caption;
            public String ModeKey;
            public String Mode;
            public String File;

            public ModeListItem(String sCombined)
            {
                string[] items = null;
                items = sCombined.Split(new char[]{';'});
                ModeKey = items[0];
                Mode = ModeKey;
                Caption = Mode;
                File = items[1];
                items = ModeKey.Split(new char[]{'.'});
                if (1 < items.Length)
                {
                    Mode = items[1];
                }
            }
            /// <summary>
            /// The combo box shows items through ToString, so it displays Caption.
            /// </summary>
            public override String ToString()
            {
                return Caption;
            }
        }
        /// <summary>
        /// Message ids passed to the localization helpers. lblMode_Text takes the selected item's
        /// caption as its single argument.
        /// </summary>
        private enum MsgIds
        {
            ErrorIncompatibleFile,
            ErrorInvalidFile,
            lblMode_Text,
        }
    }
}
