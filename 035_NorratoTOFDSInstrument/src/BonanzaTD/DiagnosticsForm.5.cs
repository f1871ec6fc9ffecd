/*
 * Builds the lid controls of the mechanical diagnostics tab, switches the mechanical groups on and
 * off, detaches from the method engine when the form closes, and feeds equipment "set" updates to
 * the schematic display. Equipment updates arrive in OnEquipmentUpdateEvent, which appends each
 * data string to m_listPending under the m_csPendingData mutex. When a zero-wait poll finds
 * m_mreAllowThread signalled, it hands the whole list to a new UpdateStatusThread and starts a
 * fresh list. That thread marshals the batch onto the schematic control's UI thread, then signals
 * m_mreAllowThread again so the next batch can go out. OnClosedEvent unsubscribes from the engine
 * before dropping its reference to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Utility;
using Norrato.TOFDS.TrapMethod;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.Equipment.Setup;
using Norrato.TOFDS.Diagnostics;
using Norrato.TOFDS.Method.Entry;
using Norrato.TOFDS.EquipmentControl;
using Norrato.TOFDS.MethodEngine;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Utility.SubSystems;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : System.Windows.Forms.Form
    {
        #region Mechanical
        /// <summary>
        /// Creates two group boxes on the given tab: "Lid", with five action buttons, and "Lid
        /// Calibration", with move, set, default and manual-entry controls plus a nested "Sensors"
        /// group. The controls live only in local variables and the tab's control tree, so handlers
        /// reach them through sender or by Name lookup, not through fields.
        /// </summary>
        private void BuildMechLidDiagnostics(TabPage tabMechLid, string sDevice, string sComponent)
        {
            GroupBox groupLid = null;
            GroupBox groupLidCalib = null;
            GroupBox groupSensorsLid = null;

            Button btnLidClose = null;
            Button btnLidOpen = null;
            Button btnLidLatchProbe = null;
            Button btnLidLatchAdaptor = null;
            Button btnLidExtend = null;

            Button buttonLidA = null;
            Button buttonLidB = null;
            Button buttonLidC = null;
            Button buttonLidD = null;

            Button btnMoveClose = null;
            Button btnMoveOpen = null;

            RadioButton radioLidSteps = null;
            RadioButton radioLidMm = null;
            CheckBox checkStackManual = null;

            TextBox textLidPos = null;
            TextBox textLidMove = null;

            Label labelLidPos = null;
            Label labelLidMove = null;

            Button btnLidSetClose = null;
            Button btnLidSetLatchP = null;
            Button btnLidSetLatchA = null;
            Button btnLidDefaultClose = null;
            Button btnLidDefaultLatchP = null;
            Button btnLidDefaultLatchA = null;
            Button btnLidDefaultAll = null;


            // Child buttons are added to groupLid before they are positioned, so every Location
            // below is relative to the group, not the tab.
            groupLid = new GroupBox();
            btnLidClose = new Button();
            btnLidOpen = new Button();
            btnLidLatchProbe = new Button();
            btnLidLatchAdaptor = new Button();
            btnLidExtend = new Button();
            groupLid.Controls.Add(btnLidClose);
            groupLid.Controls.Add(btnLidOpen);
            groupLid.Controls.Add(btnLidLatchProbe);
            groupLid.Controls.Add(btnLidLatchAdaptor);
            groupLid.Controls.Add(btnLidExtend);

            // 
            // groupLid
            // 
            groupLid.Location = new System.Drawing.Point(12, 12);
            groupLid.Name = "groupLid";
            groupLid.Size = new System.Drawing.Size(511, 62);
            groupLid.Text = "Lid";
            // Both groups get a KeyValuePair holding the same sDevice and sComponent passed in, so
            // either group carries the device/component identity of the tab.
            groupLid.Tag = new KeyValuePair<string, string>(sDevice, sComponent);
            // 
            // btnLidClose
            // 
            btnLidClose.Location = new System.Drawing.Point(16, 19);
            btnLidClose.Name = "btnLidClose";
            btnLidClose.Size = new System.Drawing.Size(75, 23);
            btnLidClose.Text = "Close";
            btnLidClose.UseVisualStyleBackColor = true;
            // All five lid buttons share OnLidControlClick, so the sender is the only thing that
            // tells them apart there.
            btnLidClose.Click += new EventHandler(OnLidControlClick);
            // 
            // btnLidOpen
            // 
            btnLidOpen.Location = new System.Drawing.Point(116, 19);
            btnLidOpen.Name = "btnLidOpen";
            btnLidOpen.Size = new System.Drawing.Size(75, 23);
            btnLidOpen.Text = "Open";
            btnLidOpen.UseVisualStyleBackColor = true;
            btnLidOpen.Click += new EventHandler(OnLidControlClick);
            // 
            // btnLidLatchProbe
            // 
            btnLidLatchProbe.Location = new System.Drawing.Point(216, 19);
            btnLidLatchProbe.Name = "btnLidLatchProbe";
            btnLidLatchProbe.Size = new System.Drawing.Size(75, 23);
            btnLidLatchProbe.Text = "Probe";
            btnLidLatchProbe.UseVisualStyleBackColor = true;
            btnLidLatchProbe.Click += new EventHandler(OnLidControlClick);
            // 
            // btnLidLatchAdaptor
            // 
            btnLidLatchAdaptor.Location = new System.Drawing.Point(316, 19);
            btnLidLatchAdaptor.Name = "btnLidLatchAdaptor";
            btnLidLatchAdaptor.Size = new System.Drawing.Size(75, 23);
            btnLidLatchAdaptor.Text = "Adaptor";
            btnLidLatchAdaptor.UseVisualStyleBackColor = true;
            btnLidLatchAdaptor.Click += new EventHandler(OnLidControlClick);
            // 
            // btnLidExtend
            // 
            btnLidExtend.Location = new System.Drawing.Point(416, 19);
            btnLidExtend.Name = "btnLidExtend";
            btnLidExtend.Size = new System.Drawing.Size(75, 23);
            btnLidExtend.Text = "Extend";
            btnLidExtend.UseVisualStyleBackColor = true;
            btnLidExtend.Click += new EventHandler(OnLidControlClick);

            // groupLid is sized before groupLidCalib is placed, so its Bottom is already final: 12
            // + 62 = 74.
            tabMechLid.Controls.Add(groupLid);

            groupLidCalib = new GroupBox();
            groupSensorsLid = new GroupBox();
            btnMoveClose = new Button();
            btnMoveOpen = new Button();
            btnLidSetClose = new Button();
            btnLidSetLatchP = new Button();
            btnLidSetLatchA = new Button();
            btnLidDefaultClose = new Button();
            btnLidDefaultLatchP = new Button();
            btnLidDefaultLatchA = new Button();
            btnLidDefaultAll = new Button();
            radioLidSteps = new RadioButton();
            radioLidMm = new RadioButton();
            checkStackManual = new CheckBox();
            textLidMove = new TextBox();
            textLidPos = new TextBox();
            labelLidMove = new Label();
            labelLidPos = new Label();

            groupLidCalib.Controls.Add(groupSensorsLid);
            groupLidCalib.Controls.Add(btnMoveClose);
            groupLidCalib.Controls.Add(btnMoveOpen);
            groupLidCalib.Controls.Add(btnLidSetClose);
            groupLidCalib.Controls.Add(btnLidSetLatchP);
            groupLidCalib.Controls.Add(btnLidSetLatchA);
            groupLidCalib.Controls.Add(btnLidDefaultClose);
            groupLidCalib.Controls.Add(btnLidDefaultLatchP);
            groupLidCalib.Controls.Add(btnLidDefaultLatchA);
            groupLidCalib.Controls.Add(btnLidDefaultAll);
            groupLidCalib.Controls.Add(radioLidSteps);
            groupLidCalib.Controls.Add(radioLidMm);
            groupLidCalib.Controls.Add(checkStackManual);
            groupLidCalib.Controls.Add(textLidMove);
            groupLidCalib.Controls.Add(textLidPos);
            groupLidCalib.Controls.Add(labelLidMove);
            groupLidCalib.Controls.Add(labelLidPos);

            // 
            // groupLidCalib
            // 
            groupLidCalib.Location = new System.Drawing.Point(12, groupLid.Bottom + 16);
            groupLidCalib.Name = "groupLidCalib";
            groupLidCalib.Padding = new System.Windows.Forms.Padding(3);
            groupLidCalib.Size = new System.Drawing.Size(511, 229);
            groupLidCalib.Text = "Lid Calibration";
            groupLidCalib.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            buttonLidA = new Button();
            buttonLidB = new Button();
            buttonLidC = new Button();
            buttonLidD = new Button();

            // 
            // groupSensorsLid
            // 
            groupSensorsLid.Controls.Add(buttonLidA);
            groupSensorsLid.Controls.Add(buttonLidB);
            groupSensorsLid.Controls.Add(buttonLidC);
            groupSensorsLid.Controls.Add(buttonLidD);
            // Coordinates are inside groupLidCalib (511 x 229). The sensors box spans x 252 to 495
            // and y 129 to 208, level with the Open/Close move buttons on the left.
            groupSensorsLid.Location = new System.Drawing.Point(252, 129);
            groupSensorsLid.Name = "groupSensorsLid";
            groupSensorsLid.Size = new System.Drawing.Size(243, 79);
            groupSensorsLid.TabStop = false;
            groupSensorsLid.Text = "Sensors";
            //
            //buttonLidD
            //
            buttonLidD.FlatStyle = FlatStyle.Flat;
            buttonLidD.Location = new System.Drawing.Point(181, 38);
            buttonLidD.Name = "buttonLidD";
            buttonLidD.Size = new System.Drawing.Size(48, 23);
            buttonLidD.Text = "D";
            buttonLidD.UseVisualStyleBackColor = true;

            //buttonLidC
            //
            Color oColour = SystemColors.Control;
            // Only C sets an explicit BackColor of SystemColors.Control, with
            // UseVisualStyleBackColor false. The other three keep visual-style backgrounds.
            buttonLidC.BackColor = oColour;
            buttonLidC.FlatStyle = FlatStyle.Flat;
            buttonLidC.Location = new System.Drawing.Point(127, 38);
            buttonLidC.Name = "buttonLidC";
            buttonLidC.Size = new System.Drawing.Size(48, 23);
            buttonLidC.Text = "C";
            buttonLidC.UseVisualStyleBackColor = false;

            //buttonLidB
            //
            buttonLidB.FlatStyle = FlatStyle.Flat;
            buttonLidB.Location = new System.Drawing.Point(73, 38);
            buttonLidB.Name = "buttonLidB";
            buttonLidB.Size = new System.Drawing.Size(48, 23);
            buttonLidB.Text = "B";
            buttonLidB.UseVisualStyleBackColor = true;

            //buttonLidA
            //
            buttonLidA.FlatStyle = FlatStyle.Flat;
            buttonLidA.Location = new System.Drawing.Point(19, 38);
            buttonLidA.Name = "buttonLidA";
            buttonLidA.Size = new System.Drawing.Size(48, 23);
            buttonLidA.Text = "A";
            buttonLidA.UseVisualStyleBackColor = true;



            // 
            // btnMoveOpen
            // 
            btnMoveOpen.Location = new System.Drawing.Point(103, 129);
            btnMoveOpen.Name = "btnMoveOpen";
            btnMoveOpen.Size = new System.Drawing.Size(75, 23);
            btnMoveOpen.Text = "Open";
            btnMoveOpen.UseVisualStyleBackColor = true;
            // Open and Close in the calibration group both route to OnMoveLidClick, separate from
            // the top group's OnLidControlClick.
            btnMoveOpen.Click += new EventHandler(OnMoveLidClick);
            // 
            // btnMoveClose
            // 
            btnMoveClose.Location = new System.Drawing.Point(16, 129);
            btnMoveClose.Name = "btnMoveClose";
            btnMoveClose.Size = new System.Drawing.Size(75, 23);
            btnMoveClose.Text = "Close";
            btnMoveClose.UseVisualStyleBackColor = true;
            btnMoveClose.Click += new EventHandler(OnMoveLidClick);
            // 
            // radioLidSteps
            // 
            radioLidSteps.AutoSize = true;
            radioLidSteps.Location = new System.Drawing.Point(130, 97);
            radioLidSteps.Name = "radioLidSteps";
            radioLidSteps.Size = new System.Drawing.Size(50, 17);
            radioLidSteps.Text = "steps";
            radioLidSteps.UseVisualStyleBackColor = true;
            // 
            // radioLidMm
            // 
            radioLidMm.AutoSize = true;
            radioLidMm.Location = new System.Drawing.Point(83, 97);
            radioLidMm.Name = "radioLidMm";
            radioLidMm.Size = new System.Drawing.Size(41, 17);
            radioLidMm.Text = "mm";
            radioLidMm.Checked = true;
            radioLidMm.UseVisualStyleBackColor = true;
            // 
            // textLidMove
            // 
            textLidMove.Location = new System.Drawing.Point(56, 71);
            textLidMove.Name = "textLidMove";
            textLidMove.Size = new System.Drawing.Size(100, 20);
            // The move amount starts as the text "1". It is plain text, so the value is not
            // checked here.
            textLidMove.Text = "1";
            // 
            // labelLidMove
            // 
            labelLidMove.AutoSize = true;
            labelLidMove.Location = new System.Drawing.Point(13, 74);
            labelLidMove.Name = "labelLidMove";
            labelLidMove.Size = new System.Drawing.Size(34, 13);
            labelLidMove.Text = "Move";
            // 
            // checkStackManual
            // 
            checkStackManual.AutoSize = true;
            checkStackManual.Location = new System.Drawing.Point(198, 53);
            checkStackManual.Name = "checkStackManual";
            checkStackManual.Size = new System.Drawing.Size(88, 17);
            checkStackManual.Text = "Manual Entry";
            checkStackManual.UseVisualStyleBackColor = true;
            // Uses Click rather than CheckedChanged. Click fires on a user toggle by mouse or
            // keyboard, but not when code sets Checked.
            checkStackManual.Click += new EventHandler(OnCheckManualClick);
            // 
            // textLidPos
            // 
            textLidPos.Enabled = false;
            textLidPos.Location = new System.Drawing.Point(56, 15);
            textLidPos.Name = "textLidPos";
            textLidPos.Size = new System.Drawing.Size(100, 20);
            // 
            // labelLidPos
            // 
            labelLidPos.AutoSize = true;
            labelLidPos.Location = new System.Drawing.Point(6, 18);
            labelLidPos.Name = "labelLidPos";
            labelLidPos.Size = new System.Drawing.Size(44, 13);
            labelLidPos.Text = "Position";
            // 
            // btnLidCalibLatchA
            // 
            btnLidSetLatchA.Location = new System.Drawing.Point(404, 12);
            // The control's Name ("btnLidCalibLatchA") differs from the variable name. Any
            // Controls[...] lookup or Name comparison must use this string. The same applies to
            // the Set Probe and Set Close buttons below.
            btnLidSetLatchA.Name = "btnLidCalibLatchA";
            btnLidSetLatchA.Size = new System.Drawing.Size(100, 23);
            btnLidSetLatchA.Text = "Set Adaptor";
            btnLidSetLatchA.UseVisualStyleBackColor = true;
            // The three Set buttons share OnLidSetCalibClick, and the four Default buttons share
            // OnLidDefaultCalibClick.
            btnLidSetLatchA.Click += new EventHandler(OnLidSetCalibClick);
            // 
            // btnLidCalibLatchP
            // 
            btnLidSetLatchP.Location = new System.Drawing.Point(298, 12);
            btnLidSetLatchP.Name = "btnLidCalibLatchP";
            btnLidSetLatchP.Size = new System.Drawing.Size(100, 23);
            btnLidSetLatchP.Text = "Set Probe";
            btnLidSetLatchP.UseVisualStyleBackColor = true;
            btnLidSetLatchP.Click += new EventHandler(OnLidSetCalibClick);
            // 
            // btnLidCalibClose
            // 
            btnLidSetClose.Location = new System.Drawing.Point(192, 12);
            btnLidSetClose.Name = "btnLidCalibClose";
            btnLidSetClose.Size = new System.Drawing.Size(100, 23);
            btnLidSetClose.Text = "Set Close";
            btnLidSetClose.UseVisualStyleBackColor = true;
            btnLidSetClose.Click += new EventHandler(OnLidSetCalibClick);
            // 
            // btnLidDefaultLatchA
            // 
            btnLidDefaultLatchA.Location = new System.Drawing.Point(404, 53);
            btnLidDefaultLatchA.Name = "btnLidDefaultLatchA";
            btnLidDefaultLatchA.Size = new System.Drawing.Size(100, 23);
            btnLidDefaultLatchA.Text = "Default Adaptor";
            btnLidDefaultLatchA.UseVisualStyleBackColor = true;
            btnLidDefaultLatchA.Click += new EventHandler(OnLidDefaultCalibClick);
            // 
            // btnLidDefaultLatchP
            // 
            btnLidDefaultLatchP.Location = new System.Drawing.Point(298, 53);
            btnLidDefaultLatchP.Name = "btnLidDefaultLatchP";
            btnLidDefaultLatchP.Size = new System.Drawing.Size(100, 23);
            btnLidDefaultLatchP.Text = "Default Probe";
            btnLidDefaultLatchP.UseVisualStyleBackColor = true;
            btnLidDefaultLatchP.Click += new EventHandler(OnLidDefaultCalibClick);
            // 
            // btnLidDefaultClose
            // 
            btnLidDefaultClose.Location = new System.Drawing.Point(192, 53);
            btnLidDefaultClose.Name = "btnLidDefaultClose";
            btnLidDefaultClose.Size = new System.Drawing.Size(100, 23);
            btnLidDefaultClose.Text = "Default Close";
            btnLidDefaultClose.UseVisualStyleBackColor = true;
            btnLidDefaultClose.Click += new EventHandler(OnLidDefaultCalibClick);
            // 
            // btnLidDefaultAll
            // 
            btnLidDefaultAll.Location = new System.Drawing.Point(404, 94);
            btnLidDefaultAll.Name = "btnLidDefaultAll";
            btnLidDefaultAll.Size = new System.Drawing.Size(100, 23);
            btnLidDefaultAll.Text = "Default All";
            btnLidDefaultAll.UseVisualStyleBackColor = true;
            // "Default All" uses the same handler as the three single Default buttons, so that
            // handler must handle a fourth sender.
            btnLidDefaultAll.Click += new EventHandler(OnLidDefaultCalibClick);

            // The calibration group is added to the tab last, after all its children are
            // configured.
            tabMechLid.Controls.Add(groupLidCalib);
        }

        #endregion

        /// <summary>
        /// Sets m_PreventChange to the opposite of _enable, then toggles three controls named
        /// "groupTray", "groupTubes" and "motorTabs" if they are direct children of the page. The
        /// lid groups built above are named differently and are not touched here.
        /// </summary>
        private void EnableMechTab(TabPage _tabMechPage, bool _enable)
        {
            object oControl = null;

            // m_PreventChange is updated before any control changes state, so it already reflects
            // the new mode while the controls are being switched.
            m_PreventChange = !_enable;

            // ControlCollection's string indexer searches only direct children by Name and returns
            // null when there is no match. A missing group is skipped, but a control with that
            // name and a different type would throw on the cast.
            oControl = _tabMechPage.Controls["groupTray"];
            if (oControl != null)
                ((GroupBox)oControl).Enabled = _enable;

            oControl = _tabMechPage.Controls["groupTubes"];
            if (oControl != null)
                ((GroupBox)oControl).Enabled = _enable;

            oControl = _tabMechPage.Controls["motorTabs"];
            if (oControl != null)
                ((TabControl)oControl).Enabled = _enable;

            return;
        }
        #region Form Control
        /// <summary>
        /// Runs when the form closes. It clears checks on the UI thread, unsubscribes from engine
        /// updates, applies the standby state only if the engine reports Idle, resumes calibration
        /// checks and drops the engine reference. Any exception is logged, and if one occurs before
        /// the last step, m_methodEngine stays set.
        /// </summary>
        private void OnClosedEvent(object sender, EventArgs e)
        {
            string sStatus = null;
            object[] oParams;

            Tracer.FunctionPrologue();

            try
            {
                // Invoke is synchronous, so SetUnChecked has finished before the engine is
                // touched.
                Invoke(new ActionDelegate(SetUnChecked));

                // Removing a newly built delegate works because delegates compare equal by target
                // and method. After this, no further equipment updates reach
                // OnEquipmentUpdateEvent through this subscription.
                m_methodEngine.EquipmentUpdate -= new MethodEngineEventHandler(OnEquipmentUpdateEvent);
                sStatus = m_methodEngine.StatusMessage;

                // The comparison ignores case: "Idle", "IDLE" and "idle" all select the standby
                // branch. Any other status, including null, is only logged.
                if (string.Compare(sStatus, "Idle", true) == 0)
                {
                    Tracer.Info("Status is idle - applying standby state");
                    m_methodEngine.ApplyStandbyState(false);
                }
                else
                {
                    oParams = new object[] { sStatus };
                    Tracer.InfoFormat("m_methodEngine->Status = {0}", oParams);
                }
                // Runs in both branches, so calibration checking is always told to resume on close
                // unless an earlier call threw.
                m_methodEngine.PauseCalibrationCheck(false);
                m_methodEngine = null;
            }
            catch (Exception oException)
            {
                Tracer.Exception(oException);
            }

            Tracer.FunctionEpilogue();

            return;
        }
        #endregion
        #region Schematic Control
        /// <summary>
        /// Returns immediately once m_FormClosing is set, and does not trace in that case. Only the
        /// "set" command (any case) is queued; every other command is ignored.
        /// </summary>
        private void OnEquipmentUpdateEvent(object sender, string sCmd, string sData)
        {
            bool bLocked;

            if (m_FormClosing)
                return;

            Tracer.FunctionPrologue();

            try
            {
                if (string.Compare(sCmd, "set", true) == 0)
                {
                    // bLocked records whether the mutex was actually acquired, so the finally
                    // block releases it only in that case. Releasing a mutex that this thread does
                    // not own would throw.
                    bLocked = false;
                    try
                    {
                        m_csPendingData.WaitOne();
                        bLocked = true;

                        m_listPending.Add(sData);

                        // A zero-timeout wait never blocks the event source. When it reports not
                        // signalled, the data simply stays in m_listPending and joins the next
                        // batch. For example, if three updates arrive while a worker is busy and a
                        // fourth arrives after it signals, the fourth start carries all four
                        // strings.
                        if (m_mreAllowThread.WaitOne(0))
                        {
                            // The current list object itself goes to the thread, and the field is
                            // replaced with a new list while the mutex is still held. The worker
                            // therefore owns the old list exclusively, and later Add calls cannot
                            // touch it.
                            Preferences.AllocateThread(new ParameterizedThreadStart(UpdateStatusThread), "Schematic update").Start(m_listPending);
                            m_listPending = new List<string>();
                        }
                    }
                    finally
                    {
                        if (bLocked)
                            m_csPendingData.ReleaseMutex();
                    }
                }
            }
            catch (Exception oException)
            {
                Tracer.Exception(oException);
            }

            Tracer.FunctionEpilogue();

            return;
        }

        /// <summary>
        /// Worker body for one batch of update strings. It counts itself in m_iPendingInvoke,
        /// pushes the batch to the schematic control on its UI thread, and always re-opens
        /// m_mreAllowThread and decrements the counter on the way out, even on failure.
        /// </summary>
        private void UpdateStatusThread(object objParam)
        {
            object[] oParam;

            Tracer.FunctionPrologue();

            m_iPendingInvoke = Interlocked.Increment(ref m_iPendingInvoke);

            try
            {
                try
                {
                    // The batch is only applied while the form is not disposing, both handles
                    // exist and the form is visible. Otherwise the list is discarded and its
                    // updates are not re-queued.
                    if (!this.Disposing && this.IsHandleCreated && this.axSchematicDisplay.IsHandleCreated && this.Visible)
                    {
                        oParam = new object[] { objParam };
                        // Control.Invoke blocks this worker until InvokedUpdateStatus has run on
                        // the control's UI thread, so the gate below is not re-opened until the
                        // batch has been applied.
                        axSchematicDisplay.Invoke(new InvokedUpdateStatusInvoker(InvokedUpdateStatus), oParam);
                    }
                }
                catch (Exception oException)
                {
                    Tracer.Exception(oException);
                }
            }
            finally
            {
                // Signalling in finally matters. If it were skipped after a failed or skipped
                // update, the poll in OnEquipmentUpdateEvent would never succeed again and pending
                // data would only accumulate.
                m_mreAllowThread.Set();
                m_iPendingInvoke = Interlocked.Decrement(ref m_iPendingInvoke);
            }

            Tracer.FunctionEpilogue();

            return;
        }
        #endregion
    }
}
