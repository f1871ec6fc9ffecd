/*
 * Handles the diagnostics screen's actions for the selected instrument: editing a clicked
 * schematic component's settings, sending clear and maintenance commands through the method
 * engine, refreshing the revision and serial labels, and releasing resources when the form closes.
 * Every action handler first calls UserVerify, which stores a successful check in m_bUserVerified
 * so the credential prompt is not shown again. The component click loads the schematic's state as
 * XML and selects the clicked component node. For heated zones and interconnectors it also picks a
 * paired node whose name ends in the same number, and for mass flow controllers it appends gas
 * Limits. It passes both nodes to ComponentSettingsForm and, on OK, writes them back with
 * DiagnosticState. Each event handler catches and traces exceptions instead of letting them reach
 * the UI.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.Xml;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.SpectralData;
using AxSCHEMATICDISPLAYLib;
using Norrato.TOFDS.Interop.Applications.MethodEngine;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : Form
    {
        /// <summary>
        /// Opens the settings dialog for a clicked schematic component once the user is verified.
        /// The nodes are edited inside the parsed state document, and the method engine receives
        /// them only after the dialog returns OK.
        /// </summary>
        private void OnSchematicComponentClick(object sender, _DSchematicDisplayEvents_ComponentClickedEvent e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            // H2 limits are later left out of a mass flow controller's gas list unless one of the
            // two hydrogen settings is exactly "1".
            bool hydrogenEnabled = Preferences.GlobalSetting(MsgIds.EnableHydrogenCarrierGas) == "1"
                || Preferences.GlobalSetting(MsgIds.EnableHydrogenSampleGas) == "1";
            try
            {
                // Stops without opening anything when the user cancels or fails the credential
                // prompt.
                if (!UserVerify())
                {
                    return;
                }
                // remove any already opened Changeable component forms
                foreach (Form form in Application.OpenForms)
                {
                    // Only one settings form is kept open. The first open ComponentSettingsForm is
                    // closed and disposed, and the loop breaks at once so enumeration of
                    // Application.OpenForms does not continue over a collection that closing has
                    // changed.
                    if (typeof(ComponentSettingsForm).IsInstanceOfType(form))
                    {
                        form.Close();
                        if (form != null)
                        {
                            form.Dispose();
                        }
                        break;
                    }
                }

                // Holds a second component node paired with the clicked one by its trailing
                // number, and stays null when no pair is found.
                XmlNode backupDevice = null;

                string strState = axSchematicDisplay.getState();
                XmlDocument document = null;
                // Set only when an interconnector was clicked and a heated zone with the same
                // trailing number was found. It swaps which node the dialog reads from and which
                // it writes to.
                bool bSetHeatedInterconnector = false;


                string strFWType = axSchematicDisplay.getDeviceFWType(e.sSrcDevice);
                // An empty or missing firmware type counts as 4HZ firmware, which turns off
                // interconnector pairing below.
                bool bIs4HZFirmware = String.IsNullOrEmpty(strFWType) || strFWType == "4HZ";

                // When the state string cannot be loaded into a DOM, nothing else happens and no
                // dialog is shown.
                if (Options.LoadDomDocument(ref document, strState, false))
                {
                    // Finds the clicked component under the state document's first child, matching
                    // on both the device name and the component name.
                    XmlNode nodeSelectedDevice = document.FirstChild.SelectSingleNode("Device[@name = '" + e.sSrcDevice + "']/Component[@name = '" + e.sSrcComponent + "']");
                    if (null != nodeSelectedDevice)
                    {
                        bool hasTransferLineTemp = false;
                        XmlNode nodeType = nodeSelectedDevice.SelectSingleNode("Type");
                        if (null != nodeType && nodeType.InnerText == "HeatedZone")
                        {
                            // If they have selected the oven or the TP temp, then we must also
                            // include a cold trap and TL temp (if it has been set)
                            XmlNode nodeColdTrapSelect = document.FirstChild.SelectSingleNode("Device[@name = '" + e.sSrcDevice + "']/Component[Type = 'ColdTrap']");
                            // Only the first ColdTrap component of the device is considered.
                            if (null != nodeColdTrapSelect)
                            {
                                string strColdTrapName = nodeColdTrapSelect.Attributes.GetNamedItem("name").Value;
                                // Reduces the name to its trailing digits. For "ColdTrap2", iPos
                                // stops at 'p' and the suffix is "2"; a name with no trailing
                                // digits gives an empty suffix.
                                int iPos = strColdTrapName.Length - 1;
                                while (iPos >= 0 && strColdTrapName[iPos] >= '0' && strColdTrapName[iPos] <= '9')
                                {
                                    --iPos;
                                }
                                strColdTrapName = strColdTrapName.Substring(iPos + 1);
                                // The transfer line temperature applies only when the clicked name
                                // ends in exactly that number. "Oven2" matches suffix "2", but
                                // "Oven12" does not because the character before "2" is a digit,
                                // and an empty suffix never matches.
                                hasTransferLineTemp = (!String.IsNullOrEmpty(strColdTrapName)
                                    && e.sSrcComponent.Length > strColdTrapName.Length && e.sSrcComponent.EndsWith(strColdTrapName)
                                    && (e.sSrcComponent[e.sSrcComponent.Length - (strColdTrapName.Length + 1)] < '0'
                                    || e.sSrcComponent[e.sSrcComponent.Length - (strColdTrapName.Length + 1)] > '9'));
                            }

                            // On non-4HZ firmware, the device's first interconnector becomes
                            // backupDevice when its trailing number matches the clicked heated
                            // zone's, using the same suffix test as the cold trap.
                            if (!bIs4HZFirmware)
                            {
                                // The interconnector sharing the selected heated zone's number is updated as well
                                XmlNode nodeInterconnectorSelect = document.FirstChild.SelectSingleNode("Device[@name = '" + e.sSrcDevice + "']/Component[Type = 'Interconnector']");
                                if (null != nodeInterconnectorSelect && nodeInterconnectorSelect != nodeSelectedDevice)
                                {
                                    string strInterconnectorName = nodeInterconnectorSelect.Attributes.GetNamedItem("name").Value;
                                    int iPos = strInterconnectorName.Length - 1;
                                    while (iPos >= 0 && strInterconnectorName[iPos] >= '0' && strInterconnectorName[iPos] <= '9')
                                    {
                                        --iPos;
                                    }
                                    strInterconnectorName = strInterconnectorName.Substring(iPos + 1);
                                    if (!String.IsNullOrEmpty(strInterconnectorName)
                                        && e.sSrcComponent.Length > strInterconnectorName.Length && e.sSrcComponent.EndsWith(strInterconnectorName)
                                        && (e.sSrcComponent[e.sSrcComponent.Length - (strInterconnectorName.Length + 1)] < '0'
                                        || e.sSrcComponent[e.sSrcComponent.Length - (strInterconnectorName.Length + 1)] > '9'))
                                    {
                                        backupDevice = nodeInterconnectorSelect;
                                    }
                                }
                            }

                        }
                        else if (!bIs4HZFirmware)
                        {
                            //HeatedZoneTwo needs to be considered
                            if (null != nodeType && nodeType.InnerText == "Interconnector")
                            {
                                string heaterTempName;
                                // For a clicked interconnector, every heated zone of the device is
                                // checked and the first whose trailing number matches is taken,
                                // e.g. "Link1" pairs with "Zone1". That zone becomes backupDevice
                                // and the read/write roles are swapped.
                                foreach (XmlNode nodeHeatedZone in document.FirstChild.SelectNodes("Device[@name = '" + e.sSrcDevice + "']/Component[Type = 'HeatedZone']"))
                                {
                                    heaterTempName = nodeHeatedZone.Attributes.GetNamedItem("name").Value;
                                    int iPos = heaterTempName.Length - 1;
                                    while (iPos >= 0 && heaterTempName[iPos] >= '0' && heaterTempName[iPos] <= '9')
                                    {
                                        --iPos;
                                    }
                                    heaterTempName = heaterTempName.Substring(iPos + 1);
                                    if (!String.IsNullOrEmpty(heaterTempName)
                                        && e.sSrcComponent.Length > heaterTempName.Length && e.sSrcComponent.EndsWith(heaterTempName)
                                        && (e.sSrcComponent[e.sSrcComponent.Length - (heaterTempName.Length + 1)] < '0'
                                            || e.sSrcComponent[e.sSrcComponent.Length - (heaterTempName.Length + 1)] > '9'))
                                    {
                                        bSetHeatedInterconnector = true;
                                        backupDevice = nodeHeatedZone;
                                        break;
                                    }
                                }
                            }
                        }



                        string strMFName;
                        string strNote;
                        if (null != nodeType && nodeType.InnerText == "MassFlowController")
                        {
                            // The MFC number is the component name's trailing digits, e.g. "MFC3"
                            // gives 3. A name without trailing digits adds no limits, and digits
                            // that do not fit an Int32 make TryParse leave 0.
                            int iPos = e.sSrcComponent.Length - 1;
                            while (iPos >= 0 && e.sSrcComponent[iPos] >= '0' && e.sSrcComponent[iPos] <= '9')
                            {
                                --iPos;
                            }
                            // iPos now indexes last non-digit
                            // subtract the root MFC name to get the MF number
                            strMFName = e.sSrcComponent.Substring(iPos + 1);
                            if (!String.IsNullOrEmpty(strMFName))
                            {
                                int iMFNum = 0; // default to item[0]
                                Int32.TryParse(strMFName, out iMFNum);

                                int iMaxState = -1;
                                // The FG reply is a comma-separated list that SplitDigMFCString
                                // turns into key/value pairs. An empty reply adds no limits.
                                strNote = m_methodEngine.DirectExecuteEx(e.sSrcDevice, "FG " + iMFNum.ToString(), false, ref iMaxState);
                                Dictionary<string, decimal> gasFlows = new Dictionary<string, decimal>();
                                Dictionary<string, string> nodeValues;
                                decimal maxXFlow;
                                decimal modXFlow;

                                int iMax = 0;
                                int iCount = 0;
                                int iIndex = 0;

                                if (!String.IsNullOrEmpty(strNote))
                                {
                                    nodeValues = m_options.SplitDigMFCString(strNote, ",");
                                    if (nodeValues.ContainsKey("numbergases"))
                                    {
                                        Int32.TryParse(nodeValues["numbergases"], out iMax);
                                    }
                                    // Only "gt" entries the loop below can actually reach are counted.
                                    int iGasKeys = nodeValues.Keys.Count(k => { int n; return k.StartsWith("gt") && Int32.TryParse(k.Substring(2), out n) && n >= 0 && "gt" + n == k; });
                                    // Capping numbergases at the count of canonical "gtN" keys (N
                                    // ≥ 0, no leading zeros) keeps the scan below finite. The scan
                                    // advances iIndex until it has seen iMax such keys, so a
                                    // larger count would never end.
                                    if (iMax > iGasKeys)
                                    {
                                        iMax = iGasKeys;
                                    }

                                    // Scans gt0, gt1, … and skips gaps. Each present gtN names a
                                    // gas id and fsN gives its flow, and a repeated gas id keeps
                                    // the larger flow: gt0=4 fs0=100 and gt2=4 fs2=200 leave 4 →
                                    // 200. A gtN without a matching fsN throws, and the outer
                                    // catch traces it before any dialog appears.
                                    while (iCount < iMax)
                                    {
                                        // search forward through each state setting for gas3=gasid
                                        if (nodeValues.ContainsKey("gt" + iIndex))
                                        {
                                            if (nodeValues.ContainsKey("gt" + iIndex))
                                            {
                                                if (gasFlows.ContainsKey(nodeValues["gt" + iIndex]))
                                                {
                                                    //Could have different max in the two states, the one included is the one with the higher flow
                                                    gasFlows.TryGetValue(nodeValues["gt" + iIndex], out maxXFlow);
                                                    if (Convert.ToDecimal(nodeValues["fs" + iIndex]) > maxXFlow)
                                                    {
                                                        gasFlows.Remove(nodeValues["gt" + iIndex]);
                                                        modXFlow = Convert.ToDecimal(nodeValues["fs" + iIndex]);
                                                        gasFlows.Add(nodeValues["gt" + iIndex], modXFlow);
                                                    }
                                                }
                                                else
                                                {
                                                    maxXFlow = Convert.ToDecimal(nodeValues["fs" + iIndex]);
                                                    gasFlows.Add(nodeValues["gt" + iIndex], maxXFlow);
                                                }
                                            }
                                            iCount++;
                                        }
                                        iIndex++;
                                    }

                                    decimal value;
                                    foreach (string key in gasFlows.Keys)
                                    {
                                        gasFlows.TryGetValue(key, out value);
                                        // Gas ids are 1-based. Id 4 gives case 3, "He", and its
                                        // kept flow becomes the max of a Limits element whose min
                                        // is 0.
                                        switch (Convert.ToInt32(key) - 1)
                                        {
                                            case 0: strNote = "Air"; break;
                                            case 1: strNote = "Ar"; break;
                                            case 2: strNote = "CO2"; break;
                                            case 3: strNote = "He"; break;
                                            case 4: strNote = "H2"; break;
                                            case 5: strNote = "CH4"; break;
                                            case 6: strNote = "N2"; break;
                                            case 7: strNote = "O2"; break;
                                        }
                                        bool skip = false;
                                        if (!hydrogenEnabled)
                                            if (string.Compare(strNote, "H2", StringComparison.InvariantCultureIgnoreCase) == 0)
                                                skip = true;
                                        if (!skip)
                                        {
                                            // Limits elements are appended to the clicked
                                            // component node itself, so they reach the dialog and,
                                            // if accepted, the SetState XML.
                                            XmlNode nodeLimit = document.CreateNode(XmlNodeType.Element, "Limits", "");
                                            nodeLimit.Attributes.Append(document.CreateAttribute("gas")).Value = strNote;
                                            nodeLimit.Attributes.Append(document.CreateAttribute("min")).Value = "0";
                                            nodeLimit.Attributes.Append(document.CreateAttribute("max")).Value = Convert.ToString(value);
                                            nodeSelectedDevice.AppendChild(nodeLimit);
                                        }
                                    }
                                }
                            }
                        }


                        // Both strings are localized with the key "device.component". The valve
                        // position text defaults to empty, and the title falls back to the raw
                        // component name.
                        string strValveDevice = m_currentConfig.localize.translate("componentvalvepos", e.sSrcDevice + "." + e.sSrcComponent, string.Empty);

                        string strTitle = m_currentConfig.localize.translate("component", e.sSrcDevice + "." + e.sSrcComponent, e.sSrcComponent);

                        XmlNode deviceForSetting;
                        // Normally the dialog reads the clicked node and writes into the paired
                        // node, which may be null. For an interconnector paired with a heated
                        // zone, it reads the zone and writes into the interconnector.
                        if (bSetHeatedInterconnector)
                        {
                            deviceForSetting = nodeSelectedDevice;
                        }
                        else
                        {
                            deviceForSetting = backupDevice;
                        }

                        XmlNode deviceForGetting;
                        if (bSetHeatedInterconnector)
                        {
                            deviceForGetting = backupDevice;
                        }
                        else
                        {
                            deviceForGetting = nodeSelectedDevice;
                        }
                        
                        // Only an OK result sends changes. The clicked node, and then the paired
                        // node if there is one, are each wrapped in a Device element named after
                        // the source device and applied with SetState.
                        if (DialogResult.OK == ComponentSettingsForm.ShowDialog(this, m_methodEngine,
                                                                                             strTitle, deviceForGetting, deviceForSetting,
                                                                                             e.sSrcDevice, m_options.Base, m_bUsesSampleChannels,
                                                                                             strValveDevice, hasTransferLineTemp))
                        {
                            m_methodEngine.DiagnosticState("<Device name=\"" + e.sSrcDevice + "\">" + nodeSelectedDevice.OuterXml + "</Device>",
                                                           DiagnosticCommand.SetState, true);
                            if (backupDevice != null)
                            {
                                m_methodEngine.DiagnosticState("<Device name=\"" + e.sSrcDevice + "\">" + backupDevice.OuterXml + "</Device>",
                                                               DiagnosticCommand.SetState, true);
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Sends "US" with the selected instrument's serial number and returns true when the engine
        /// reports a nonzero value through iMax; the reply text is not used.
        /// </summary>
        private bool SNlocked()
        {
            string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
            string strNote;

            int iMax = 0;

            strNote = this.m_methodEngine.DirectExecuteEx(selectedInstrument, "US " + m_options.GetSerialNo(selectedInstrument), true, ref iMax);
            return (0 != iMax) ? true : false;
        }

        /// <summary>
        /// Sends "CL 0" to the selected instrument after verification. The three handlers that
        /// follow differ only in the argument, which is 2, 3 and 4.
        /// </summary>
        private void OnClearRuntimeClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }

                // With no instrument selected, ToString throws here, and the exception is only
                // traced.
                string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                this.m_methodEngine.DirectExecute(selectedInstrument, "CL 0", true);
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }
        
        private void OnClearTopValveClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }

                string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                this.m_methodEngine.DirectExecute(selectedInstrument, "CL 2", true);
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnClearBottomValveClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }

                string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                this.m_methodEngine.DirectExecute(selectedInstrument, "CL 3", true);
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnClearTrapFiresClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }

                string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                this.m_methodEngine.DirectExecute(selectedInstrument, "CL 4", true);
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnResetMaintenanceCountClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }

                // Nothing is sent to the instrument unless the user confirms with OK.
                DialogResult result = Localization.LocalizeMsgBox(this, MsgIds.MaintenanceResetCaption, MsgIds.MaintenanceResetBody, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

                if (DialogResult.OK == result)
                {
                    string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                    DateTime dateNow = DateTime.Today;
                    // The argument is today's date as a four-digit year, two-digit month and
                    // two-digit day separated by commas. The label and the dismissed setting are
                    // reset only if the call returns without throwing.
                    this.m_methodEngine.DirectExecute(selectedInstrument, String.Format("MA {0}", dateNow.ToString("yyyy,MM,dd")), true);
                    labelLastMaintenance.Text = "0";
                    Preferences.UpdateGlobalSetting(GlobalConfigurableItems.MaintenanceIntervalDismissed, "False");
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnClearMemoryClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnSetSerialNumberClick(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                if (!UserVerify())
                {
                    return;
                }
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void OnSelectedInstrumentChanged(object sender, EventArgs e)
        {
            Norrato.TOFDS.TracerUtils.Tracer.FunctionPrologue();
            try
            {
                m_selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString().Replace(" ", ""); // Strip away whitespaces as string inconsistencies can result in missing setting components
                // The valve, trap and hours labels are blanked so values from the previous
                // instrument are not shown.
                labelInstrumentTopValveOps.Text = null;
                labelInstrumentBottomValveOps.Text = null;
                labelInstrumentTrapFires.Text = null;

                // Invoke needs a window handle, so the operational hours label is cleared only
                // after its handle exists; ClearOperationalHours then runs on the label's UI
                // thread.
                if (labelInstrumentOperationalHours.IsHandleCreated)
                {
                    this.labelInstrumentOperationalHours.Invoke(new ActionDelegate(ClearOperationalHours));
                }

                string selectedInstrument = comboBoxInstrumentSelect.SelectedItem.ToString();
                // A ListItemHolder item supplies its Value as the instrument id, while other items
                // use their display text with spaces kept, unlike m_selectedInstrument.
                if (typeof(ListItemHolder) == comboBoxInstrumentSelect.SelectedItem.GetType())
                {
                    selectedInstrument = (string)((ListItemHolder)comboBoxInstrumentSelect.SelectedItem).Value;
                }

                //Extract the software revision
                string strAssembly = Assembly.GetExecutingAssembly().FullName; // Should contain the Build revision
                int iPos = strAssembly.IndexOf("Version=", System.StringComparison.InvariantCultureIgnoreCase);
                int iMa = 0;
                int iMi = 0;
                int iRev = 0;
                int iBuild = 0;
                if (0 <= iPos)
                {
                    strAssembly = strAssembly.Substring(iPos + "Version=".Length);
                    iPos = strAssembly.IndexOf(',');
                    if (0 <= iPos)
                    {
                        string[] strParts = strAssembly.Substring(0, iPos).Split('.');
                        if (strParts.Length >= 4)
                        {
                            Int32.TryParse(strParts[0], out iMa);
                            Int32.TryParse(strParts[1], out iMi);
                            Int32.TryParse(strParts[2], out iRev);
                            Int32.TryParse(strParts[3], out iBuild);
                        }
                    }
                }

                labelInstrumentSoftwareRev.Text = Localization.LocalizeString(MsgIds.SysInfoSWRev, iMa, iMi, iRev, iBuild);
                // Firmware revision and serial number come from m_options for the chosen
                // instrument, while the software revision comes from this assembly.
                labelInstrumentFirmwareRev.Text = Localization.LocalizeString(MsgIds.SysInfoFWRev, m_options.GetFirmwareRev(selectedInstrument));
                labelInstrumentSerial1.Text = Localization.LocalizeString(MsgIds.SysInfoInstSerialNo, m_options.GetSerialNo(selectedInstrument));
            }
            catch (Exception exc)
            {
                Norrato.TOFDS.TracerUtils.Tracer.Exception(exc);
            }
            Norrato.TOFDS.TracerUtils.Tracer.FunctionEpilogue();
        }

        private void ClearOperationalHours()
        {
            labelInstrumentOperationalHours.Text = null;
        }
        
        private bool UserVerify()
        {
            // A successful check is kept for the life of the form, so later calls return at once.
            // A cancelled or failed prompt leaves it false, and the next action prompts again.
            if (false == m_bUserVerified)
            {
                // When the global engineering lock preference is set, the user counts as verified
                // without a prompt.
                if (Preferences.GlobalEngineeringLock)
                {
                    m_bUserVerified = true;
                }
                else
                {
                    DiagnosticsUserEntry dlg = new DiagnosticsUserEntry();
                    if (DialogResult.OK == dlg.ShowDialog(this))
                    {
                        // Succeeds only with an empty user name and a password equal to the fixed
                        // string, compared case-sensitively. A cancelled dialog shows no message.
                        m_bUserVerified = String.IsNullOrEmpty(dlg.User) && 0 == String.Compare(dlg.Password, "PASSWORD_PLACEHOLDER");
                        if (!m_bUserVerified)
                        {
                            Norrato.TOFDS.GlobalObject.Localization.LocalizeMsgBox(this, MsgIds.IncorrectCredentials);
                        }
                    }
                }
            }
            return m_bUserVerified;
        }
        
        private int GetMaxInputSampleTrays()
        {
            // Integer division truncates: 25 inputs give 2 trays, and fewer than 10 give 0.
            int iReturn = m_currentConfig.Inputs / 10;

            return iReturn;
        }

        private void ReleaseResources()
        {
            // allow any still pending invokes to resume before continuing

            DateTime startTimer = DateTime.Now;
            // Polls every 10 ms for up to 5 seconds until m_iPendingInvoke falls to zero, so
            // pending invokes can finish before components are disposed and the engine is
            // detached. After the timeout it continues anyway and logs the remaining count.
            while (0 < m_iPendingInvoke)
            {
                TimeSpan duration = DateTime.Now - startTimer;

                if (5000 <= duration.TotalMilliseconds)
                {
                    break;
                }

                Thread.Sleep(10);
            }

            if (0 < m_iPendingInvoke)
            {
                Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("Remaining unresolved invokes {0}", m_iPendingInvoke);
            }

            // Disposes the designer's component container, which holds non-control components such
            // as timers or tooltips.
            if (components != null)
            {
                System.IDisposable disposable = components;

                if (disposable != null)
                {
                    disposable.Dispose();
                    disposable = null;
                }
            }

            // remove reference to method engine
            if (this.m_methodEngine != null)
            {
                // Unsubscribing before dropping the reference stops the engine from calling
                // OnEquipmentUpdateEvent on this form after release. Removal matches a delegate
                // built from the same method on the same instance.
                this.m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                this.m_methodEngine = null;
                Norrato.TOFDS.TracerUtils.Tracer.Info("DiagnosticsForm m_methodEngine reference removed");
            }
            Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("DiagnosticsForm Closed and Destructor Completed");
        }
    }
}
