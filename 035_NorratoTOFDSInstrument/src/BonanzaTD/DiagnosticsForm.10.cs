using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    /// <summary>
    /// The handlers of the robot, motor, lid and calibration controls. Each sends its command
    /// through the method-engine wrapper to the device named by the (device, component) pair on
    /// the control's Tag or on the nearest parent that carries one. The direct commands are:
    /// AB abort, RS reset, TL/TU load/unload tray, GT n go to tray, GP n go to tube position,
    /// LT n load tube, OV 1/0 lift/lower oven, SE 1/0 seal/unseal tube, TB 1/0 lift/lower tube,
    /// GE go to engage position, GD go to tube detect position, LC n lid control,
    /// MM motor,amount,unit relative move, MG motor,position absolute move,
    /// MS motor,position,name set a calibration point, MD motor[,name] default calibration.
    /// The motors are numbered as the "MP" reply lists them: 1 seal, 2 elevator, 3 tray,
    /// 4 stack; the lid is 5.
    /// </summary>
    public partial class DiagnosticsForm
    {
        private static string DeviceOf(object sender)
        {
            for (Control c = sender as Control; c != null; c = c.Parent)
            {
                if (c.Tag is KeyValuePair<string, string>)
                    return ((KeyValuePair<string, string>)c.Tag).Key;
            }
            return string.Empty;
        }

        /// <summary>Sends a direct command for the clicked control's device, once the user is verified.</summary>
        private void SendDeviceCommand(object sender, string sCommand)
        {
            Tracer.FunctionPrologue();
            try
            {
                if (this.UserVerify())
                {
                    int resCode = 0;
                    m_methodEngine.DirectExecuteEx(DeviceOf(sender), sCommand, true, ref resCode);
                    if (resCode != 0)
                        Tracer.InfoFormat("{0} returned {1}", sCommand, resCode);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        private static string SelectedNumber(object sender, string sCombo)
        {
            Control parent = ((Control)sender).Parent;
            ComboBox combo = parent == null ? null : parent.Controls[sCombo] as ComboBox;
            return combo == null || combo.SelectedItem == null ? "1" : combo.SelectedItem.ToString();
        }

        private static Control Sibling(object sender, string sName)
        {
            Control parent = ((Control)sender).Parent;
            return parent == null ? null : parent.Controls[sName];
        }

        private void OnAbortClick(object sender, EventArgs e) { SendDeviceCommand(sender, "AB"); }
        private void OnResetClick(object sender, EventArgs e) { SendDeviceCommand(sender, "RS"); }
        private void OnLoadTrayClick(object sender, EventArgs e) { SendDeviceCommand(sender, "TL"); }
        private void OnUnloadTrayClick(object sender, EventArgs e) { SendDeviceCommand(sender, "TU"); }
        private void OnGotoTrayClick(object sender, EventArgs e) { SendDeviceCommand(sender, "GT " + SelectedNumber(sender, "comboTrayNo")); }
        private void OnGotoTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "GP " + SelectedNumber(sender, "comboTubeNo")); }
        private void OnLoadTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "LT " + SelectedNumber(sender, "comboLoadTube")); }
        private void OnLiftOvenClick(object sender, EventArgs e) { SendDeviceCommand(sender, "OV 1"); }
        private void OnLowerOvenClick(object sender, EventArgs e) { SendDeviceCommand(sender, "OV 0"); }
        private void OnSealTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "SE 1"); }
        private void OnUnsealTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "SE 0"); }
        private void OnLiftTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "TB 1"); }
        private void OnLowerTubeClick(object sender, EventArgs e) { SendDeviceCommand(sender, "TB 0"); }
        private void OnGotoEngageClick(object sender, EventArgs e) { SendDeviceCommand(sender, "GE"); }
        private void OnGotoTubeDetectClick(object sender, EventArgs e) { SendDeviceCommand(sender, "GD"); }

        /// <summary>The motor a control of a motor tab (or of the lid group) belongs to.</summary>
        private static int MotorOf(object sender)
        {
            for (Control c = sender as Control; c != null; c = c.Parent)
            {
                switch (c.Name)
                {
                    case "tabSeal": return 1;
                    case "tabElev": return 2;
                    case "tabTray": return 3;
                    case "tabStack": return 4;
                }
                if (c.Name.StartsWith("groupLid") || c.Name.StartsWith("tabLidMech"))
                    return 5;
            }
            return 0;
        }

        /// <summary>
        /// A relative move by the amount in the tab's "…Move" box, in the unit its radio buttons
        /// select (S steps, M mm, T tray or tube); the Lower, In, Unseal and Close buttons move
        /// the other way.
        /// </summary>
        private void MoveMotor(object sender, string sPrefix, bool bNegative)
        {
            Control text = Sibling(sender, "text" + sPrefix + "Move");
            double amount;
            if (text == null || !double.TryParse(text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out amount))
            {
                Tracer.Info("Move: no amount");
                return;
            }
            string unit = "S";
            RadioButton mm = Sibling(sender, "radio" + sPrefix + "Mm") as RadioButton;
            RadioButton count = (Sibling(sender, "radio" + sPrefix + "Tray") ?? Sibling(sender, "radio" + sPrefix + "Tube")) as RadioButton;
            if (mm != null && mm.Checked)
                unit = "M";
            else if (count != null && count.Checked)
                unit = "T";
            SendDeviceCommand(sender, string.Format(CultureInfo.InvariantCulture, "MM {0},{1},{2}", MotorOf(sender), bNegative ? -amount : amount, unit));
        }

        private void OnMoveStackClick(object sender, EventArgs e) { MoveMotor(sender, "Stack", ((Control)sender).Name.Contains("Lower")); }
        private void OnMoveTrayClick(object sender, EventArgs e) { MoveMotor(sender, "Tray", ((Control)sender).Name.EndsWith("In")); }
        private void OnMoveElevClick(object sender, EventArgs e) { MoveMotor(sender, "Elev", ((Control)sender).Name.Contains("Lower")); }
        private void OnMoveSealClick(object sender, EventArgs e) { MoveMotor(sender, "Seal", ((Control)sender).Name.Contains("Unseal")); }
        private void OnMoveLidClick(object sender, EventArgs e) { MoveMotor(sender, "Lid", ((Control)sender).Name.Contains("Close")); }

        /// <summary>
        /// Manual: the position box is opened for typing (the status updates leave an enabled box
        /// alone); unticking sends the motor to the typed position.
        /// </summary>
        private void OnCheckManualClick(object sender, EventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            Control pos = null;
            foreach (Control c in check.Parent.Controls)
            {
                if (c is TextBox && c.Name.EndsWith("Pos"))
                    pos = c;
            }
            if (pos == null)
                return;
            pos.Enabled = check.Checked;
            if (!check.Checked && pos.Tag as string != pos.Text)
                SendDeviceCommand(sender, string.Format(CultureInfo.InvariantCulture, "MG {0},{1}", MotorOf(sender), pos.Text.Trim()));
        }

        /// <summary>Stores the motor's current position as the calibration point the button names.</summary>
        private void SetCalibrationPoint(object sender)
        {
            Control button = (Control)sender;
            Control pos = null;
            foreach (Control c in button.Parent.Controls)
            {
                if (c is TextBox && c.Name.EndsWith("Pos"))
                    pos = c;
            }
            string point = button.Name.Replace("btn", string.Empty).Replace("Set", string.Empty).Replace("Calib", string.Empty).Replace("Pos", string.Empty);
            SendDeviceCommand(sender, string.Format(CultureInfo.InvariantCulture, "MS {0},{1},{2}", MotorOf(sender), pos == null ? string.Empty : pos.Text.Trim(), point));
        }

        private void OnSetStackPosClick(object sender, EventArgs e) { SetCalibrationPoint(sender); }
        private void OnSetTrayPosClick(object sender, EventArgs e) { SetCalibrationPoint(sender); }
        private void OnSetElevPosClick(object sender, EventArgs e) { SetCalibrationPoint(sender); }
        private void OnSetSealPosClick(object sender, EventArgs e) { SetCalibrationPoint(sender); }
        private void OnLidSetCalibClick(object sender, EventArgs e) { SetCalibrationPoint(sender); }

        /// <summary>Puts back the factory calibration of the motor (or of the lid point the button names).</summary>
        private void OnDefaultCalibClick(object sender, EventArgs e)
        {
            SendDeviceCommand(sender, "MD " + MotorOf(sender).ToString(CultureInfo.InvariantCulture));
        }

        private void OnLidDefaultCalibClick(object sender, EventArgs e)
        {
            string point = ((Control)sender).Name.Replace("btnLidDefault", string.Empty);
            SendDeviceCommand(sender, "MD 5" + (point == "All" ? string.Empty : "," + point));
        }

        /// <summary>The lid's positions: Close 0, Open 1, LatchProbe 2, LatchAdaptor 3, Extend 4.</summary>
        private void OnLidControlClick(object sender, EventArgs e)
        {
            string[] positions = new string[] { "Close", "Open", "LatchProbe", "LatchAdaptor", "Extend" };
            int index = Array.IndexOf(positions, ((Control)sender).Name.Replace("btnLid", string.Empty));
            if (index >= 0)
                SendDeviceCommand(sender, "LC " + index.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Offset or scale correction of a calibration group: the actual value typed in the group
        /// is sent to the component's calibration as CalcOffset or CalcScale.
        /// </summary>
        private void CorrectCalibration(object sender, DiagnosticCommand dcType)
        {
            Tracer.FunctionPrologue();
            try
            {
                if (!this.UserVerify())
                    return;
                GroupBox groupBox = (GroupBox)((Control)sender).Parent;
                KeyValuePair<string, string> pair = (KeyValuePair<string, string>)groupBox.Tag;
                string actual = groupBox.Controls.ContainsKey("textboxCorrectActual") ? groupBox.Controls["textboxCorrectActual"].Text.Trim() : string.Empty;
                m_methodEngine.DiagnosticState("<Device name=\"" + pair.Key + "\"><Component name=\"" + pair.Value + "\"><Calibrate><Actual>" + actual + "</Actual></Calibrate></Component></Device>", dcType, true);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            Tracer.FunctionEpilogue();
        }

        private void OnCorrectOffsetClick(object sender, EventArgs e) { CorrectCalibration(sender, DiagnosticCommand.CalcOffset); }
        private void OnCorrectScaleClick(object sender, EventArgs e) { CorrectCalibration(sender, DiagnosticCommand.CalcScale); }

        /// <summary>Shows the heated zone on the schematic and marks its button as the selected one.</summary>
        private void OnSelectHeatedZoneClick(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            KeyValuePair<string, string> pair = (KeyValuePair<string, string>)button.Tag;
            foreach (Control c in panelHeatedZones.Controls)
                c.Font = new System.Drawing.Font(c.Font, c == button ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
            if (null != axSchematicDisplay)
                axSchematicDisplay.activateDeviceComponent(pair.Key, pair.Value, "Selected:1");
        }

        /// <summary>A newly shown page is filled at once: the engine is asked for its status again.</summary>
        private void OnDiagnosticsSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (null != m_methodEngine && m_methodEngine.IsOpen)
                    m_methodEngine.TransmitEquipmentStatus();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
    }
}
