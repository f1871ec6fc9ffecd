/*
 * Refreshes the diagnostics form from instrument status records and handles the calibration
 * controls' click events. InvokedUpdateStatus parses "<Data>"-wrapped
 * "device.component.property=value" records into a cache that keeps one entry per name, with the
 * last value winning. It pushes each entry to the schematic display, to status and calibration
 * group boxes looked up in m_mapControls, and to the instrument counter labels. It then polls each
 * mechanical tab's device through m_methodEngine.DirectExecute for motor positions and sensor bit
 * fields, which SetSensorState shows as button colors. The click handlers first require UserVerify
 * and then send heater state, toggle calibration mode or clear a calibration through
 * m_methodEngine.
 */
#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : Form
    {
        // delegate for UPDATESTATUS
        private void InvokedUpdateStatus(List<string> sData)
        {
            // Paired with FunctionEpilogue at the end of the method, so the trace brackets a full
            // update pass.
            Tracer.FunctionPrologue();

            // ignore invalid states
            if (this.Disposing)
                return;
            // The later steps write to child controls and call into axSchematicDisplay, so the
            // pass stops here unless the form and the schematic control both have window handles
            // and the form is visible.
            if (!this.IsHandleCreated)
                return;
            if (!this.axSchematicDisplay.IsHandleCreated)
                return;
            if (!this.Visible)
                return;

            try
            {
                // extracts screen data from buffer
                string[] sepTags = { "<Data>" };
                // Dotted names are split on this separator, and only names with exactly three
                // parts are kept.
                char[] sepName = { '.' };

                // cache device properties
                Dictionary<string, DataHolder> data = new Dictionary<string, DataHolder>();

                // One input string may hold several records. Splitting on "<Data>" and then
                // removing "</Data>" leaves bare records; for example
                // "<Data>A.B.C=1</Data><Data>A.B.D=2</Data>" gives "A.B.C=1" and "A.B.D=2".
                foreach (string data1 in sData)
                {
                    string[] xmlData = data1.Split(sepTags, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string data2 in xmlData)
                    {
                        string data3 = data2.Replace("</Data>", string.Empty);
                        // Text without '=' is not a record and is skipped.
                        int idx = data3.IndexOf('=');
                        if (0 <= idx)  // <device>.<component>.<property>=<value>
                        {
                            // The value is everything after the first '=', so a value may itself
                            // contain '='.
                            string sValue = data3.Substring(idx + 1);

                            // drop the value
                            data3 = data3.Substring(0, idx);

                            // split in to Dev.Component.Setting
                            string[] tkns = data3.Split(sepName);

                            // Empty parts are kept by Split, so "TD100..RunHours=12" gives the
                            // tokens "TD100", "" and "RunHours" and is accepted with an empty
                            // component. A name with two or four parts is dropped.
                            if (tkns.Length == 3)
                            {
                                // The key is the full dotted name, so a repeated property
                                // overwrites the earlier value and only the latest value per
                                // property is applied in this pass.
                                if (data.ContainsKey(data3))
                                {
                                    data[data3].sSetting = tkns[2] + "=" + sValue;
                                }
                                else
                                {
                                    // DataHolder holds the device, the component and the
                                    // "property=value" text.
                                    data.Add(data3, new DataHolder(tkns[0], tkns[1], tkns[2] + "=" + sValue));
                                }
                            }
                        }
                    }
                }

                // Holds the decoded ErrorMotor text from entries handled earlier in this same
                // pass, so the LoaderBusy handling can see it. It stays null until an ErrorMotor
                // entry with a labelErrorStatus control is processed.
                string sErrorStatus = null;

                // Batch mode is switched on for the whole update and switched off in the finally
                // block, even when an exception escapes.
                axSchematicDisplay.batchGraphics = true;
                try
                {
                    foreach (DataHolder value in data.Values)
                    {
                        // The local sSetting ends up as the bare property name, while
                        // value.sSetting keeps the full "property=value" text. For example,
                        // "CurrentTemp=25.5" gives sSetting "CurrentTemp", sTag "25.5" and fValue
                        // 25.5.
                        string sSetting = value.sSetting; // <property>=<value>
                        string sTag = string.Empty;
                        double fValue = 0;

                        int idx = sSetting.IndexOf('=');
                        if (0 <= idx)
                        {
                            sTag = sSetting.Substring(idx + 1); // <value>
                            sSetting = sSetting.Substring(0, idx); // <property>
                            // double.TryParse uses the invariant culture. A value that does not
                            // parse counts as 0, which later reads as no error or not busy.
                            if (!double.TryParse(sTag, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fValue))
                                fValue = 0;
                        }

                        // Entries with both a device and a component are handled as component
                        // data. Entries with either part empty fall to the instrument-level branch
                        // further down.
                        if (!string.IsNullOrEmpty(value.sDev) && !string.IsNullOrEmpty(value.sComponent))
                        {
                            // update device cartoon
                            try
                            {
                                // The schematic receives every component except GC's MFC1 and
                                // MFC2. Any exception from the schematic call is swallowed so the
                                // remaining entries are still processed.
                                if (value.sDev != "GC" || (value.sComponent != "MFC1" && value.sComponent != "MFC2"))
                                {
                                    this.axSchematicDisplay.activateDeviceComponent(value.sDev, value.sComponent, value.sSetting);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (value.sSetting.Contains("TD100.SampleTube3.LoaderBusy"))
                            {
                                idx = value.sSetting.IndexOf('=');
                                if (0 <= idx)
                                {
                                    var loaderBusy = value.sSetting.Substring(idx + 1); // <value>
                                    if (loaderBusy != "0")
                                    {
                                        if (sErrorStatus == "None" || string.IsNullOrEmpty(sErrorStatus))
                                        {
                                            this.EnableMechTab(tabDiagnostics.SelectedTab, false);
                                        }
                                        else
                                        {
                                            this.EnableMechTab(tabDiagnostics.SelectedTab, true);
                                        }
                                    }
                                }
                            }

                            // there may be a status control for this <device>.<property>
                            if (this.m_mapControls.ContainsKey(value.sDev + "." + sSetting))
                            {
                                GroupBox ctrl = (GroupBox)this.m_mapControls[value.sDev + "." + sSetting];

                                // The code is the integer part of fValue. Zero shows "None", and
                                // any other code n selects case n-1; for example, 3 gives case 2,
                                // "Tube Leaked". Codes 6 to 9, codes above 19 and negative codes
                                // fall through and keep the number text set just below. Every
                                // nonzero code re-enables the mechanical tab.
                                if (string.Compare(sSetting, "ErrorMotor") == 0 && ctrl.Controls.ContainsKey("labelErrorStatus"))
                                {
                                    sErrorStatus = fValue.ToString();
                                    // The cast truncates toward zero, so a reading of 0.7 also
                                    // counts as no error.
                                    if ((int)fValue == 0)
                                    {
                                        sErrorStatus = "None";
                                    }
                                    else
                                    {
                                        switch ((int)fValue - 1)
                                        {
                                            case 0:
                                                sErrorStatus = "Tray Not Present";
                                                break;
                                            case 1:
                                                sErrorStatus = "Tube Not Present";
                                                break;
                                            case 2:
                                                sErrorStatus = "Tube Leaked";
                                                break;
                                            case 3:
                                                sErrorStatus = "Oven Raise Error";
                                                break;
                                            case 4:
                                                sErrorStatus = "Oven Lower Error";
                                                break;
                                            case 5:
                                            case 6:
                                            case 7:
                                            case 8:
                                                break;
                                            case 9:
                                                sErrorStatus = "Stack Raise Stall";
                                                break;
                                            case 10:
                                                sErrorStatus = "Stack Lower Stall";
                                                break;
                                            case 11:
                                                sErrorStatus = "Tray Load Stall";
                                                break;
                                            case 12:
                                                sErrorStatus = "Tray Unload Stall";
                                                break;
                                            case 13:
                                                sErrorStatus = "Tube Raise Stall";
                                                break;
                                            case 14:
                                                sErrorStatus = "Tube Lower Stall";
                                                break;
                                            case 15:
                                                sErrorStatus = "Seal Stall";
                                                break;
                                            case 16:
                                                sErrorStatus = "Unseal Stall";
                                                break;
                                            case 17:
                                                sErrorStatus = "Tube Stuck";
                                                break;
                                            case 18:
                                                sErrorStatus = "Tube Sensor Error";
                                                break;
                                        }
                                        this.EnableMechTab(tabDiagnostics.SelectedTab, true);
                                    }

                                    // The label shows either a decoded name or the raw number
                                    // text.
                                    ctrl.Controls["labelErrorStatus"].Text = sErrorStatus;
                                }
                                else if (string.Compare(sSetting, "LoaderBusy") == 0 && ctrl.Controls.ContainsKey("labelBusyStatus"))
                                {
                                    // A positive reading shows "Yes" and disables the mechanical
                                    // tab, unless an error was already decoded earlier in this
                                    // pass. Zero, negative and unparsable readings show "No" and
                                    // re-enable the tab.
                                    if (fValue > 0)
                                    {
                                        ctrl.Controls["labelBusyStatus"].Text = "Yes";
                                        if (sErrorStatus == "None" || string.IsNullOrEmpty(sErrorStatus))
                                        {
                                            this.EnableMechTab(tabDiagnostics.SelectedTab, false);
                                        }
                                    }
                                    else
                                    {
                                        ctrl.Controls["labelBusyStatus"].Text = "No";
                                        this.EnableMechTab(tabDiagnostics.SelectedTab, true);
                                    }
                                }
                            }

                            // there should be a devComponent control for this <device>.<component>
                            if (m_mapControls.ContainsKey(value.sDev + "." + value.sComponent))
                            {
                                if (typeof(TextBox).IsInstanceOfType(m_mapControls[value.sDev + "." + value.sComponent]))
                                {
                                    if (string.Compare(sSetting, "CurrentTemp") == 0)
                                        m_mapControls[value.sDev + "." + value.sComponent].Text = sTag;
                                }
                                else
                                {
                                    // This is a substring search, so the property is treated as a
                                    // calibration setting only when its name followed by a comma
                                    // occurs in CalibrationSettings.
                                    idx = CalibrationSettings.IndexOf(sSetting + ",");
                                    if (0 <= idx)
                                    {
                                        // Each branch below checks that its named child control
                                        // exists in the group box. Properties whose control is
                                        // absent are ignored.
                                        GroupBox ctrl = (GroupBox)this.m_mapControls[value.sDev + "." + value.sComponent];

                                        if (string.Compare(sSetting, "HeaterOn") == 0 && ctrl.Controls.ContainsKey("checkBoxHeaterOn"))
                                        {
                                            ((CheckBox)ctrl.Controls["checkBoxHeaterOn"]).Checked = sTag == "1";

                                        }
                                        else if (string.Compare(sSetting, "PowerTemp") == 0 && ctrl.Controls.ContainsKey("labelZonePower"))
                                        {
                                            // The zone power label is built by the localized
                                            // message, which receives the numeric value.
                                            ctrl.Controls["labelZonePower"].Text = Localization.LocalizeString(MsgIds.CalibLabelZonePower, fValue);
                                        }
                                        else if (string.Compare(sSetting, "Offset") == 0 && ctrl.Controls.ContainsKey("textboxZoneOffset"))
                                        {
                                            // The offset box is refreshed only while it is
                                            // disabled, so calibration mode (see
                                            // OnCalibrationModeClick) keeps the user's typed
                                            // value. The Tag always caches the number last shown;
                                            // for example, 2.46 displays as "2.5".
                                            if (!ctrl.Controls["textboxZoneOffset"].Enabled)
                                            {
                                                ((TextBox)ctrl.Controls["textboxZoneOffset"]).Text = fValue.ToString("#0.0");
                                                ctrl.Controls["textboxZoneOffset"].Tag = fValue; // use to cache actual 
                                            }
                                        }
                                        else if (string.Compare(sSetting, "Scale") == 0 && ctrl.Controls.ContainsKey("textboxScaleFactor"))
                                        {
                                            // Same rule as the offset box, but with three
                                            // decimals; for example, 1.5 displays as "1.500".
                                            if (!ctrl.Controls["textboxScaleFactor"].Enabled)
                                            {
                                                ((TextBox)ctrl.Controls["textboxScaleFactor"]).Text = fValue.ToString("#0.000");
                                                ctrl.Controls["textboxScaleFactor"].Tag = fValue; // use to cache actual 
                                            }
                                        }
                                        else if (string.Compare(sSetting, "Full") == 0 && ctrl.Controls.ContainsKey("textboxMFCMax"))
                                        {
                                            ((TextBox)ctrl.Controls["textboxMFCMax"]).Text = fValue.ToString("#0.0");
                                            // The MFC maximum is refreshed whether or not the box
                                            // is enabled, and its Tag keeps the numeric maximum.
                                            ctrl.Controls["textboxMFCMax"].Tag = fValue; // use to cache max
                                        }
                                        else if (string.Compare(sSetting, "FlowRate") == 0 && ctrl.Controls.ContainsKey("textboxMeasuredActual"))
                                        {
                                            ((TextBox)ctrl.Controls["textboxMeasuredActual"]).Text = fValue.ToString("#0.0");
                                        }
                                        else if (string.Compare(sSetting, "CurrentTemp") == 0 && ctrl.Controls.ContainsKey("textboxMeasuredActual"))
                                        {
                                            ((TextBox)ctrl.Controls["textboxMeasuredActual"]).Text = fValue.ToString("#0.0");
                                        }
                                        else if (string.Compare(sSetting, "PressureReading") == 0 && ctrl.Controls.ContainsKey("textboxMeasuredActual"))
                                        {
                                            // With kPa selected, the reading is multiplied by
                                            // 6.89476 before formatting; for example, 10 becomes
                                            // 68.9476 and displays as "68.9". The label then gets
                                            // the unit enum's name appended in parentheses.
                                            if (m_options.UsedPressureUnits == Options.PressureUnits.kPa)
                                                fValue *= 6.89476;
                                            ((TextBox)ctrl.Controls["textboxMeasuredActual"]).Text = fValue.ToString("#0.0");
                                            if (ctrl.Controls.ContainsKey("labelMeasuredActual"))
                                            {
                                                ctrl.Controls["labelMeasuredActual"].Text = Localization.LocalizeString(MsgIds.CalibLabelMeasuredActual) + " (" + ((Options.PressureUnits)m_options.UsedPressureUnits).ToString() + ")";
                                            }
                                        }
                                    }
                                    else if (string.Compare(value.sComponent, "IOExpanderBoard1") == 0)
                                    {
                                        // When the IOExpanderStatus setting is off, the label is
                                        // cleared instead of updated.
                                        if (m_options.MyGetSetting("Settings", "IOExpanderStatus", false))
                                        {
                                            var origIOExpanderLabel = labelIOExpander.Text;
                                            if (string.IsNullOrEmpty(origIOExpanderLabel))
                                            {
                                                // This template supplies the field layout the first
                                                // time, when the label is still empty.
                                                origIOExpanderLabel = "IOExpander: Address=0x00, Channel=0x00, GPRegA=0x00, GPRegB=0x00";
                                            }
                                            // The index lands just past "property=0x", on the two
                                            // digits to replace. For "Channel" the offset is the
                                            // position of "Channel=" plus 7 plus 3.
                                            var index = origIOExpanderLabel.IndexOf(sSetting + "=") + sSetting.Length + 3;
                                            // The value is left-padded to two characters and
                                            // inserted as is, replacing the two old characters.
                                            // For example, "5" gives "005".Substring(1) = "05",
                                            // and "123" gives "00123".Substring(3) = "23".
                                            var newIOExpanderLabel = origIOExpanderLabel.Substring(0, index) + ("00" + sTag).Substring(sTag.Length) + origIOExpanderLabel.Substring(index + 2);
                                            labelIOExpander.Text = newIOExpanderLabel;
                                        }
                                        else
                                        {
                                            // The setting is off, so the IOExpander details are
                                            // hidden by clearing the label.
                                            labelIOExpander.Text = string.Empty;
                                        }
                                    }
                                }
                            }

                        }
                        else if (!string.IsNullOrEmpty(sSetting))
                        {
                            // process instrument Device settings
                            if (string.Compare(sSetting, "AmbientTemp") == 0)
                            {
                                // AmbientTemp is shown through a control registered under
                                // "device.AmbientTemp", if one exists.
                                if (this.m_mapControls.ContainsKey(value.sDev + ".AmbientTemp"))
                                    this.m_mapControls[value.sDev + ".AmbientTemp"].Text = sTag;
                            }
                            else if (string.Compare(sSetting, "ValveOpsTop") == 0)
                            {
                                // The counter labels show only the selected instrument, matched
                                // ignoring case. Values for other devices are dropped.
                                if (string.Compare(value.sDev, this.m_selectedInstrument, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    this.labelInstrumentTopValveOps.Text = sTag;
                            }
                            else if (string.Compare(sSetting, "ValveOpsBottom") == 0)
                            {
                                // Same selected-instrument rule for the bottom valve count.
                                if (string.Compare(value.sDev, this.m_selectedInstrument, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    this.labelInstrumentBottomValveOps.Text = sTag;
                            }
                            else if (string.Compare(sSetting, "TrapFires") == 0)
                            {
                                // Same selected-instrument rule for the trap fire count.
                                if (string.Compare(value.sDev, this.m_selectedInstrument, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    this.labelInstrumentTrapFires.Text = sTag;
                            }
                            else if (string.Compare(sSetting, "RunHours") == 0)
                            {
                                // Same selected-instrument rule for the run hours.
                                if (string.Compare(value.sDev, this.m_selectedInstrument, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    this.labelInstrumentOperationalHours.Text = sTag;
                            }
                        }
                    }

                    // Process Mechanical Sensors
                    foreach (Control listControl in tabDiagnostics.Controls)
                    {
                        // find mech analyzer
                        if (listControl.Name.StartsWith("tabMech"))
                        {
                            // Removes the seven-character "tabMech" prefix, so "tabMechTD100"
                            // gives the device "TD100". Names starting with "tabLidMech" do not
                            // match this prefix and reach the next branch.
                            string dev = listControl.Name.Substring(7);

                            // The tab must contain a "motorTabs" control with tabStack, tabTray,
                            // tabSeal and tabElev pages holding the named controls used below.
                            TabControl tabMotors = (TabControl)listControl.Controls["motorTabs"];

                            // The reply text after the first '=' must hold exactly four
                            // comma-separated positions, taken in the order seal, elevator, tray,
                            // stack. For example, "x=100,200,300,400" gives seal 100 and stack
                            // 400. Any other count leaves the boxes unchanged.
                            string str = m_methodEngine.DirectExecute(dev, "MP", false);
                            if (str.Contains("="))
                            {
                                str = str.Substring(str.IndexOf("=") + 1);

                                string[] motors = str.Split(',');
                                if (motors.Length == 4)
                                {
                                    TextBox textStack = (TextBox)tabMotors.Controls["tabStack"].Controls["textStackPos"];
                                    TextBox textTray = (TextBox)tabMotors.Controls["tabTray"].Controls["textTrayPos"];
                                    TextBox textSeal = (TextBox)tabMotors.Controls["tabSeal"].Controls["textSealPos"];
                                    TextBox textElev = (TextBox)tabMotors.Controls["tabElev"].Controls["textElevPos"];

                                    // Position boxes are refreshed only while disabled, so a
                                    // position being edited is not overwritten. The Tag keeps the
                                    // text last read.
                                    if (!textSeal.Enabled)
                                    {
                                        textSeal.Text = motors[0];
                                        textSeal.Tag = textSeal.Text;
                                    }

                                    if (!textElev.Enabled)
                                    {
                                        textElev.Text = motors[1];
                                        textElev.Tag = textElev.Text;
                                    }

                                    if (!textTray.Enabled)
                                    {
                                        textTray.Text = motors[2];
                                        textTray.Tag = textTray.Text;
                                    }

                                    if (!textStack.Enabled)
                                    {
                                        textStack.Text = motors[3];
                                        textStack.Tag = textStack.Text;
                                    }
                                }
                            }

                            str = m_methodEngine.DirectExecute(dev, "OX 14", false);
                            if (!string.IsNullOrEmpty(str))
                            {
                                int sensors = 0;
                                // Characters from index 6 onward are parsed as hexadecimal.
                                // Replies of six characters or fewer, or with a non-hex tail, are
                                // logged and change nothing. For example, a tail of "C008" gives
                                // 0xC008, which lights the datum, stall and door buttons.
                                if (str.Length > 6 && int.TryParse(str.Substring(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out sensors))
                                {
                                    GroupBox groupSensors = (GroupBox)tabMotors.Controls["tabStack"].Controls["groupStackSensors"];
                                    SetSensorState(groupSensors.Controls["buttonStackDatum"], sensors & 0x4000);
                                    SetSensorState(groupSensors.Controls["buttonStackStall"], sensors & 8);
                                    SetSensorState(groupSensors.Controls["buttonStackDoor"], sensors & 0x8000);
                                }
                                else
                                {
                                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("OX 14 returned {0}", str);
                                }
                            }

                            str = m_methodEngine.DirectExecute(dev, "OX 4", false);
                            if (!string.IsNullOrEmpty(str))
                            {
                                int sensors = 0;
                                // For example, a tail of "1400" gives 0x1400, which lights stall
                                // and datum but not present, because bit 8 is clear.
                                if (str.Length > 6 && int.TryParse(str.Substring(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out sensors))
                                {
                                    GroupBox groupSensors = (GroupBox)tabMotors.Controls["tabTray"].Controls["groupTraySensors"];
                                    SetSensorState(groupSensors.Controls["buttonTrayStall"], sensors & 0x400);
                                    SetSensorState(groupSensors.Controls["buttonTrayDatum"], sensors & 0x1000);
                                    SetSensorState(groupSensors.Controls["buttonTrayPresent"], sensors & 8);
                                }
                                else
                                {
                                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("OX 4 returned {0}", str);
                                }
                            }

                            str = m_methodEngine.DirectExecute(dev, "OX 1", false);
                            if (!string.IsNullOrEmpty(str))
                            {
                                int sensors = 0;
                                // Same reply parsing; the three lowest bits are mapped to the
                                // unseal, seal and stall buttons.
                                if (str.Length > 6 && int.TryParse(str.Substring(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out sensors))
                                {
                                    GroupBox groupSensors = (GroupBox)tabMotors.Controls["tabSeal"].Controls["groupSealSensors"];
                                    SetSensorState(groupSensors.Controls["buttonSealStall"], sensors & 0x4);
                                    SetSensorState(groupSensors.Controls["buttonSealUnseal"], sensors & 0x1);
                                    SetSensorState(groupSensors.Controls["buttonSealSeal"], sensors & 0x2);
                                }
                                else
                                {
                                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("OX 1 returned {0}", str);
                                }
                            }

                            str = m_methodEngine.DirectExecute(dev, "OX 12", false);
                            if (!string.IsNullOrEmpty(str))
                            {
                                int sensors = 0;
                                if (str.Length > 6 && int.TryParse(str.Substring(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out sensors))
                                {
                                    GroupBox groupSensors = (GroupBox)tabMotors.Controls["tabElev"].Controls["groupElevSensors"];
                                    SetSensorState(groupSensors.Controls["buttonElevStall"], sensors & 0x2);
                                    SetSensorState(groupSensors.Controls["buttonElevDown"], sensors & 0x4);
                                    // The two tube buttons are inverted: they light when their bit
                                    // is clear. For example, a tail of "400" leaves TubeC dark and
                                    // lights TubeH.
                                    SetSensorState(groupSensors.Controls["buttonElevTubeC"], (sensors & 0x400) == 0 ? 1 : 0);
                                    SetSensorState(groupSensors.Controls["buttonElevTubeH"], (sensors & 0x800) == 0 ? 1 : 0);
                                }
                                else
                                {
                                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("OX 12 returned {0}", str);
                                }
                            }
                        }
                        else if (listControl.Name.StartsWith("tabLidMech"))
                        {
                            // Removes the ten-character "tabLidMech" prefix to get the device
                            // name.
                            string dev = listControl.Name.Substring(10);

                            GroupBox groupLid = (GroupBox)listControl.Controls["groupLidCalib"];

                            // The lid position is the reply text after the first '=', shown as is
                            // with no enabled check.
                            string str = m_methodEngine.DirectExecute(dev, "MP 5", false);
                            if (str.Contains("="))
                            {
                                str = str.Substring(str.IndexOf("=") + 1);

                                TextBox textLid = (TextBox)groupLid.Controls["textLidPos"];
                                textLid.Text = str;
                            }

                            str = m_methodEngine.DirectExecute(dev, "OX 5", false);
                            if (!string.IsNullOrEmpty(str))
                            {
                                int sensors = 0;
                                // The four low bits map to lid buttons A to D; for example, a tail
                                // of "5" lights A and C.
                                if (str.Length > 6 && int.TryParse(str.Substring(6), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out sensors))
                                {
                                    GroupBox groupSensors = (GroupBox)groupLid.Controls["groupSensorsLid"];
                                    SetSensorState(groupSensors.Controls["buttonLidA"], sensors & 0x1);
                                    SetSensorState(groupSensors.Controls["buttonLidB"], sensors & 0x2);
                                    SetSensorState(groupSensors.Controls["buttonLidC"], sensors & 0x4);
                                    SetSensorState(groupSensors.Controls["buttonLidD"], sensors & 0x8);
                                }
                                else
                                {
                                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("OX 5 returned {0}", str);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Turns batch mode off after the update, including when an exception was
                    // thrown inside the try.
                    axSchematicDisplay.batchGraphics = false;
                }
            }
            catch (Exception e)
            {
                // On any failure, every raw input string is logged between markers before the
                // exception. Controls updated before the failure keep their new values.
                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [Start of sData]");
                foreach (var xx in sData)
                {
                    Norrato.TOFDS.TracerUtils.Tracer.Info(xx);
                }
                Norrato.TOFDS.TracerUtils.Tracer.Info("Exception [End of sData]");
                Norrato.TOFDS.TracerUtils.Tracer.Exception(e);
            }

            Tracer.FunctionEpilogue();
        }

        // sets the color of the push button
        private void SetSensorState(object control, int state)
        {
            Button button = null;

            button = (Button)control;

            // Callers pass a masked bit value, so any nonzero value means active and shows green.
            // Zero restores the default control color. The argument must be a Button.
            if (state != 0)
            {
                button.BackColor = Color.Green;
            }
            else
            {
                button.BackColor = SystemColors.Control;
            }
        }

        /// <summary>
        /// Sends the heater on or off state for the group box whose checkbox was clicked.
        /// </summary>
        private void OnHeaterOnClick(object sender, System.EventArgs e)
        {
            string state;
            int pos;
            CheckBox checkBox = null;

            state = null;

            Tracer.FunctionPrologue();
            try
            {
                if (!this.UserVerify())
                {
                    ((CheckBox)sender).Checked = !((CheckBox)sender).Checked;
                    return;
                }

                checkBox = (CheckBox)sender;

                // cache control state
                state = checkBox.Tag.ToString(); // <Device name="..."><Component name="..">...</Component></Device>

                pos = state.IndexOf("{HeaterOn}");
                if (0 <= pos)
                {
                    string val = checkBox.Checked ? "1" : "0";

                    // The 10-character placeholder is replaced by "1" or "0"; for example,
                    // "a{HeaterOn}b" becomes "a1b" when checked. Only this local copy changes, so
                    // the Tag keeps its placeholder for the next click.
                    state = state.Substring(0, pos) + val + state.Substring(pos + 10);

                    // The filled template is sent as a SetState diagnostic command.
                    m_methodEngine.DiagnosticState(state, DiagnosticCommand.SetState, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Toggles a calibration group between entering a corrected actual value and editing offset
        /// and scale.
        /// </summary>
        private void OnCalibrationModeClick(object sender, EventArgs e)
        {
            GroupBox groupBox = null;

            Tracer.FunctionPrologue();
            try
            {
                if (!this.UserVerify())
                    return;

                groupBox = (GroupBox)((Control)sender).Parent;
                // Only groups that have textboxCorrectActual are toggled. Such groups must also
                // contain the offset, scale and label controls named here.
                if (groupBox.Controls.ContainsKey("textboxCorrectActual"))
                {
                    // The corrected-actual box and label get the opposite of their old state, and
                    // the offset and scale boxes get the old state, so the two sets are always
                    // opposite. When offset and scale become disabled, the status update starts
                    // refreshing them from the instrument again.
                    bool old_state = groupBox.Controls["textboxCorrectActual"].Enabled;
                    groupBox.Controls["textboxCorrectActual"].Enabled = !old_state;
                    groupBox.Controls["labelCorrectActual"].Enabled = !old_state;

                    groupBox.Controls["textboxZoneOffset"].Enabled = old_state;
                    groupBox.Controls["labelZoneOffset"].Enabled = old_state;

                    groupBox.Controls["textboxScaleFactor"].Enabled = old_state;
                    groupBox.Controls["labelScaleFactor"].Enabled = old_state;
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        /// <summary>
        /// Clears the calibration of the group box's device component after verification and, for
        /// MFC groups, confirmation.
        /// </summary>
        private void OnClearCalibrationClick(object sender, EventArgs e)
        {
            GroupBox groupBox = null;
            XmlNode node = null;

            Tracer.FunctionPrologue();
            try
            {
                if (!this.UserVerify())
                    return;

                groupBox = (GroupBox)((Control)sender).Parent;
                KeyValuePair<string, string> pair;

                if (groupBox.Controls.ContainsKey("textboxCorrectActual"))
                {
                    bool confirmed = true;
                    // Only groups with textboxMFCMax ask for OK on a warning; other groups proceed
                    // without a prompt.
                    if (groupBox.Controls.ContainsKey("textboxMFCMax"))
                    {
                        confirmed = System.Windows.Forms.DialogResult.OK == Localization.LocalizeMsgBox(this.FindForm(), MsgIds.WarnClearMFCCalib, MessageBoxButtons.OKCancel, MessageBoxIcon.Hand);
                    }

                    if (confirmed)
                    {
                        // The group box Tag must be a pair of device name and component name.
                        pair = (KeyValuePair<string, string>)groupBox.Tag;

                        // The schematic's current state XML is parsed, and its Calibrate element
                        // for this device and component is looked up under the document's first
                        // child.
                        string config = axSchematicDisplay.getState();

                        XmlDocument document = null;
                        if (Options.LoadDomDocument(ref document, config, false))
                        {
                            string sXPath = "Device[@name = '" + pair.Key + "']/Component[@name = '" + pair.Value + "']/Calibrate";

                            node = document.FirstChild.SelectSingleNode(sXPath);
                            if (null != node)
                            {
                                // Names are compared ignoring case. The two listed device and
                                // component pairs are cleared by a direct "CC 16,3" command.
                                if (0 == string.Compare(pair.Key, "unity", true) && 0 == string.Compare(pair.Value, "unity split gauge1", true) ||
                                    0 == string.Compare(pair.Key, "lego", true) && 0 == string.Compare(pair.Value, "lego split gauge1", true))
                                {
                                    m_methodEngine.DirectExecute(pair.Key, "CC 16,3", true);
                                }
                                else
                                {
                                    // Every other component is cleared by sending its Calibrate
                                    // element wrapped in Device and Component elements as a
                                    // ClearCalibration command.
                                    m_methodEngine.DiagnosticState("<Device name=\"" + pair.Key + "\"><Component name=\"" + pair.Value + "\">" + node.OuterXml + "</Component></Device>", DiagnosticCommand.ClearCalibration, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }
    }
}
