/*
 * Builds, at run time, the mechanical diagnostics page for one device. BuildMechDiagnostics
 * creates every button, combo box, label and nested tab page and adds them to the TabPage it is
 * given. Click handlers get the device and component strings only through Tag values holding a
 * KeyValuePair of the two. Those Tags sit on the Abort and Reset buttons, the three top group
 * boxes and each of the four motor tab pages. The motor status group is also put into
 * m_mapControls under two keys built from the device string, so code that reads that map can reach
 * it. Each motor tab repeats one layout of position box, move amount, unit radios, a two-way move
 * pair, calibration buttons and a sensor group, and many buttons share one handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : Form
    {
        #region Event Handlers

        /// <summary>
        /// Fills tabMech with the controls for the device named by sDevice; sComponent is read only
        /// to go into Tag pairs. Nothing is returned and no control is stored in a field, so the
        /// controls live only in tabMech's Controls tree and in the two m_mapControls entries. A
        /// second call for the same device builds a second full set and adds the same two map keys
        /// again.
        /// </summary>
        private void BuildMechDiagnostics(TabPage tabMech, string sDevice, string sComponent)
        {
            // Abort
            Button btnAbort = new Button();
            // Abort and Reset stand in a column at x=476, to the right of the group boxes. Those
            // groups start at x=12 and are 443 or 444 wide, so they end at 455 or 456. Abort
            // covers y 17 to 67 and Reset covers y 101 to 151.
            btnAbort.Location = new System.Drawing.Point(476, 17);
            btnAbort.Name = "btnAbort";
            btnAbort.Size = new System.Drawing.Size(75, 50);
            btnAbort.Text = "Abort";
            btnAbort.UseVisualStyleBackColor = true;
            // Abort has a handler of its own, so it needs no check of which button raised the
            // click; only the Tag says which device it acts on.
            btnAbort.Click += new EventHandler(this.OnAbortClick);
            // KeyValuePair is a struct, so each Tag holds its own boxed copy of the pair. A
            // handler has to cast it back to exactly KeyValuePair<string, string>; any other cast
            // type throws InvalidCastException. Because every control gets a new pair, changing
            // one control's Tag leaves the others alone.
            btnAbort.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // Reset
            Button btnReset = new Button();
            btnReset.Location = new System.Drawing.Point(476, 101);
            btnReset.Name = "btnReset";
            btnReset.Size = new System.Drawing.Size(75, 50);
            btnReset.Text = "Reset Motors";
            btnReset.UseVisualStyleBackColor = true;
            btnReset.Click += new EventHandler(this.OnResetClick);
            btnReset.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // Abort and Reset are direct children of tabMech rather than of a group box, so their
            // own Tag is the only place their device pair can be found.
            tabMech.Controls.Add(btnAbort);
            tabMech.Controls.Add(btnReset);

            // Tray
            GroupBox groupTray = new GroupBox();
            Button btnUnloadTray = new Button();
            Button btnLoadTray = new Button();
            ComboBox comboTrayNo = new ComboBox();
            Button btnGotoTray = new Button();
            // The tray group's children are added before their properties are set. WinForms allows
            // this, and because the four controls do not overlap, the Add order changes only
            // z-order and default tab order, not how the group looks.
            groupTray.Controls.Add(btnUnloadTray);
            groupTray.Controls.Add(btnLoadTray);
            groupTray.Controls.Add(comboTrayNo);
            groupTray.Controls.Add(btnGotoTray);
            groupTray.Location = new System.Drawing.Point(12, 12);
            groupTray.Name = "groupTray";
            groupTray.Size = new System.Drawing.Size(443, 62);
            groupTray.Text = "Tray";
            // The Tag goes on the group box, not on its buttons. btnUnloadTray, btnLoadTray and
            // btnGotoTray carry no Tag, and their Parent is groupTray once added, so the device
            // pair for them is reachable only through that parent.
            groupTray.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // The controls are coded right to left but appear left to right: Goto Tray at x=6, the
            // tray combo at 87, Load Tray at 174 and Unload Tray at 265. Each button is 75 wide.
            btnUnloadTray.Location = new System.Drawing.Point(265, 19);
            btnUnloadTray.Name = "btnUnloadTray";
            btnUnloadTray.Size = new System.Drawing.Size(75, 23);
            btnUnloadTray.Text = "Unload Tray";
            btnUnloadTray.UseVisualStyleBackColor = true;
            // Unload, Load and Goto each get a handler of their own. No handler is attached to
            // comboTrayNo in this method, so its selection takes effect only when one of these
            // buttons reads it.
            btnUnloadTray.Click += new EventHandler(this.OnUnloadTrayClick);

            btnLoadTray.Location = new System.Drawing.Point(174, 19);
            btnLoadTray.Name = "btnLoadTray";
            btnLoadTray.Size = new System.Drawing.Size(75, 23);
            btnLoadTray.Text = "Load Tray";
            btnLoadTray.UseVisualStyleBackColor = true;
            btnLoadTray.Click += new EventHandler(this.OnLoadTrayClick);

            comboTrayNo.FormattingEnabled = true;
            comboTrayNo.Location = new System.Drawing.Point(87, 21);
            comboTrayNo.Name = "comboTrayNo";
            comboTrayNo.Size = new System.Drawing.Size(53, 21);
            // The loop bound calls GetMaxInputSampleTrays on every test. If it returns 10, the
            // combo gets "1" through "10" after eleven calls. If it returns 0 or less, no items
            // are added and the guard below leaves the combo with no selection.
            for (int i = 1; i <= GetMaxInputSampleTrays(); i++)
            {
                // Items are strings, so a handler reading SelectedItem gets "3" rather than the
                // integer 3 and has to parse it.
                comboTrayNo.Items.Add(i.ToString());
            }
            // The guard is needed because setting SelectedIndex to 0 on an empty ComboBox throws
            // ArgumentOutOfRangeException. With at least one tray, the first tray number is
            // preselected.
            if (comboTrayNo.Items.Count > 0)
            {
                comboTrayNo.SelectedIndex = 0;
            }

            btnGotoTray.Location = new System.Drawing.Point(6, 19);
            btnGotoTray.Name = "btnGotoTray";
            btnGotoTray.Size = new System.Drawing.Size(75, 23);
            btnGotoTray.Text = "Goto Tray";
            btnGotoTray.UseVisualStyleBackColor = true;
            btnGotoTray.Click += new EventHandler(this.OnGotoTrayClick);
            // The tray group occupies y 12 to 74 in tabMech (12 + 62). The tubes group is placed
            // just below it.
            tabMech.Controls.Add(groupTray);

            // Tubes
            GroupBox groupTubes = new GroupBox();
            Button btnLowerOven = new Button();
            Button btnUnsealTube = new Button();
            Button btnLiftOven = new Button();
            Button btnSealTube = new Button();
            Button btnLowerTube = new Button();
            Button btnLiftTube = new Button();
            ComboBox comboTubeNo = new ComboBox();
            Button btnGotoTube = new Button();
            ComboBox comboLoadTube = new ComboBox();
            Button btnLoadTube = new Button();
            groupTubes.Controls.Add(btnGotoTube);
            groupTubes.Controls.Add(comboTubeNo);
            groupTubes.Controls.Add(btnGotoTube);
            groupTubes.Controls.Add(comboLoadTube);
            groupTubes.Controls.Add(btnLoadTube);
            groupTubes.Controls.Add(btnLiftTube);
            groupTubes.Controls.Add(btnSealTube);
            groupTubes.Controls.Add(btnLiftOven);
            groupTubes.Controls.Add(btnLowerTube);
            groupTubes.Controls.Add(btnUnsealTube);
            groupTubes.Controls.Add(btnLowerOven);
            // The tubes group covers y 80 to 179 (80 + 99), 6 pixels under the tray group and 3
            // pixels above the status group at y=182.
            groupTubes.Location = new System.Drawing.Point(12, 80);
            groupTubes.Name = "groupTubes";
            groupTubes.Size = new System.Drawing.Size(444, 99);
            groupTubes.TabStop = false;
            groupTubes.Text = "Tubes";
            // As with the tray group, the pair sits on the group box only; none of the ten tube
            // controls carries a Tag of its own.
            groupTubes.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // The tubes group is a two-row grid. The top row, at y 21 to 23, holds Goto Tube,
            // comboTubeNo, Lift Tube, Seal Tube and Lift Oven. The bottom row, at y=61, holds Load
            // Tube, comboLoadTube, Lower Tube, Unseal Tube and Lower Oven. The columns are at x 6,
            // 87, 174, 265 and 358.
            btnLowerOven.Location = new System.Drawing.Point(358, 61);
            btnLowerOven.Name = "btnLowerOven";
            btnLowerOven.Size = new System.Drawing.Size(75, 23);
            btnLowerOven.Text = "Lower Oven";
            btnLowerOven.UseVisualStyleBackColor = true;
            // Each tube or oven action has a distinct handler, so none of these six buttons has to
            // be told apart from another inside a shared handler.
            btnLowerOven.Click += new EventHandler(this.OnLowerOvenClick);

            btnUnsealTube.Location = new System.Drawing.Point(265, 61);
            btnUnsealTube.Name = "btnUnsealTube";
            btnUnsealTube.Size = new System.Drawing.Size(75, 23);
            btnUnsealTube.Text = "Unseal Tube";
            btnUnsealTube.UseVisualStyleBackColor = true;
            btnUnsealTube.Click += new EventHandler(this.OnUnsealTubeClick);

            btnLiftOven.Location = new System.Drawing.Point(358, 23);
            btnLiftOven.Name = "btnLiftOven";
            btnLiftOven.Size = new System.Drawing.Size(75, 23);
            btnLiftOven.Text = "Lift Oven";
            btnLiftOven.UseVisualStyleBackColor = true;
            btnLiftOven.Click += new EventHandler(this.OnLiftOvenClick);

            btnSealTube.Location = new System.Drawing.Point(265, 21);
            btnSealTube.Name = "btnSealTube";
            btnSealTube.Size = new System.Drawing.Size(75, 23);
            btnSealTube.Text = "Seal Tube";
            btnSealTube.UseVisualStyleBackColor = true;
            btnSealTube.Click += new EventHandler(this.OnSealTubeClick);

            btnLowerTube.Location = new System.Drawing.Point(174, 61);
            btnLowerTube.Name = "btnLowerTube";
            btnLowerTube.Size = new System.Drawing.Size(75, 23);
            btnLowerTube.Text = "Lower Tube";
            btnLowerTube.UseVisualStyleBackColor = true;
            btnLowerTube.Click += new EventHandler(this.OnLowerTubeClick);

            btnLiftTube.Location = new System.Drawing.Point(174, 21);
            btnLiftTube.Name = "btnLiftTube";
            btnLiftTube.Size = new System.Drawing.Size(75, 23);
            btnLiftTube.Text = "Lift Tube";
            btnLiftTube.UseVisualStyleBackColor = true;
            btnLiftTube.Click += new EventHandler(this.OnLiftTubeClick);

            comboTubeNo.FormattingEnabled = true;
            comboTubeNo.Location = new System.Drawing.Point(87, 23);
            comboTubeNo.Name = "comboTubeNo";
            comboTubeNo.Size = new System.Drawing.Size(53, 21);
            // Tube numbers are fixed at 1 to 10 and do not depend on configuration, unlike the
            // tray combo. This loop always adds exactly ten items, so the guard that follows
            // always selects "1".
            for (int i = 1; i <= 10; i++)
            {
                comboTubeNo.Items.Add(i.ToString());
            }

            if (comboTubeNo.Items.Count > 0)
            {
                comboTubeNo.SelectedIndex = 0;
            }
            btnGotoTube.Location = new System.Drawing.Point(6, 21);
            btnGotoTube.Name = "btnGotoTube";
            btnGotoTube.Size = new System.Drawing.Size(75, 23);
            btnGotoTube.Text = "Goto Tube";
            btnGotoTube.UseVisualStyleBackColor = true;
            btnGotoTube.Click += new EventHandler(this.OnGotoTubeClick);

            comboLoadTube.FormattingEnabled = true;
            comboLoadTube.Location = new System.Drawing.Point(87, 61);
            comboLoadTube.Name = "comboLoadTube";
            comboLoadTube.Size = new System.Drawing.Size(53, 21);
            // The bound is inclusive and starts at 0, so Inputs + 1 items are added. For example,
            // Inputs = 4 gives "0", "1", "2", "3" and "4". m_currentConfig must be non-null when
            // this runs, or a NullReferenceException is thrown. A negative Inputs leaves the combo
            // empty.
            for (int i = 0; i <= m_currentConfig.Inputs; i++)
            {
                comboLoadTube.Items.Add(i.ToString());
            }
            // This guard is skipped only when Inputs is negative. Otherwise "0" is the preselected
            // entry.
            if (comboLoadTube.Items.Count > 0)
            {
                comboLoadTube.SelectedIndex = 0;
            }

            // Load Tube and comboLoadTube fill the bottom row's first two columns. This mirrors
            // Goto Tube and comboTubeNo in the top row.
            btnLoadTube.Location = new System.Drawing.Point(6, 61);
            btnLoadTube.Name = "btnLoadTube";
            btnLoadTube.Size = new System.Drawing.Size(75, 23);
            btnLoadTube.Text = "Load Tube";
            btnLoadTube.UseVisualStyleBackColor = true;
            btnLoadTube.Click += new EventHandler(this.OnLoadTubeClick);
            tabMech.Controls.Add(groupTubes);

            // Status
            GroupBox groupStatus = new GroupBox();
            // The status group sits at y 182 to 227 (182 + 45). The motor tab control starts 3
            // pixels lower at y=230.
            groupStatus.Location = new System.Drawing.Point(12, 182);
            groupStatus.Name = "groupStatus";
            groupStatus.Size = new System.Drawing.Size(444, 45);
            groupStatus.TabStop = false;
            groupStatus.Text = "Motor Status";
            // The Tag on the status group matches the one on the other groups. The same group is
            // also the object stored in m_mapControls below.
            groupStatus.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // The four labels form one row: "Busy:" at x=50 with its value at 85, and "Error:" at
            // 170 with its value at 200.
            Label labelBusy = new Label();
            // With AutoSize true, the label resizes to fit its text. The 34 x 13 Size given here
            // is only a starting value and is replaced at layout.
            labelBusy.AutoSize = true;
            labelBusy.Location = new System.Drawing.Point(50, 20);
            labelBusy.Name = "labelBusy";
            labelBusy.Size = new System.Drawing.Size(34, 13);
            labelBusy.Text = "Busy:";

            Label labelBusyStatus = new Label();
            labelBusyStatus.AutoSize = true;
            labelBusyStatus.Location = new System.Drawing.Point(85, 20);
            labelBusyStatus.Name = "labelBusyStatus";
            labelBusyStatus.Size = new System.Drawing.Size(34, 13);
            // "No" and "None" are only the starting texts. The two value labels are not kept in
            // fields, so code can reach them only through groupStatus.Controls, for example by the
            // Name "labelBusyStatus" or "labelErrorStatus".
            labelBusyStatus.Text = "No";

            Label labelError = new Label();
            labelError.AutoSize = true;
            labelError.Location = new System.Drawing.Point(170, 20);
            labelError.Name = "labelError";
            labelError.Size = new System.Drawing.Size(34, 13);
            labelError.Text = "Error:";

            Label labelErrorStatus = new Label();
            labelErrorStatus.AutoSize = true;
            labelErrorStatus.Location = new System.Drawing.Point(200 , 20);
            labelErrorStatus.Name = "labelErrorStatus";
            labelErrorStatus.Size = new System.Drawing.Size(34, 13);
            labelErrorStatus.Text = "None";

            groupStatus.Controls.Add(labelBusy);
            groupStatus.Controls.Add(labelBusyStatus);
            groupStatus.Controls.Add(labelError);
            groupStatus.Controls.Add(labelErrorStatus);


            
            tabMech.Controls.Add(groupStatus);
            // Both keys point to the group box itself, not to a label. For sDevice "D1", the keys
            // are "D1.ErrorMotor" and "D1.LoaderBusy". Whoever reads the map gets groupStatus and
            // has to find the value labels among its children.
            m_mapControls.Add(sDevice + ".ErrorMotor", groupStatus);
            m_mapControls.Add(sDevice + ".LoaderBusy", groupStatus);

            // TabControl
            TabControl motorTabs = new TabControl();
            // The four motor pages are created before their contents. They have to exist first
            // because motorTabs.Controls.Add needs them right away.
            TabPage tabStack = new TabPage();
            TabPage tabTray = new TabPage();
            TabPage tabElev = new TabPage();
            TabPage tabSeal = new TabPage();

            // The order of these Add calls sets the page order in the tab strip: Stack, Tray, Tube
            // Lift, Seal. The TabIndex values set later on the pages do not change this order.
            motorTabs.Controls.Add(tabStack);
            motorTabs.Controls.Add(tabTray);
            motorTabs.Controls.Add(tabElev);
            motorTabs.Controls.Add(tabSeal);
            // The tab control starts at y=230, just below the status group. Its width of 519 takes
            // it to x=531, which runs past the groups and under the Abort and Reset column.
            motorTabs.Location = new System.Drawing.Point(12, 230);
            motorTabs.Name = "motorTabs";
            // Index 0 selects the Stack page. The pages are already added at this point, so index
            // 0 exists.
            motorTabs.SelectedIndex = 0;
            motorTabs.Size = new System.Drawing.Size(519, 215);

            // Stack motor controls -----------------------------------
            GroupBox groupBox4 = new GroupBox();
            Button btnLowerStack = new Button();
            Button btnRaiseStack = new Button();
            Button buttonStackDefault = new Button();
            Button buttonSetTray10Pos = new Button();
            Button buttonSetTray1Pos = new Button();
            RadioButton radioStackSteps = new RadioButton();
            RadioButton radioStackMm = new RadioButton();
            RadioButton radioStackTray = new RadioButton();
            CheckBox checkStackManual = new CheckBox();
            TextBox textStackMove = new TextBox();
            TextBox textStackPos = new TextBox();
            Label labelStackMove = new Label();
            Label labelStackPos = new Label();

            // tabStack
            Color clrTransparent = System.Drawing.Color.Transparent;
            tabStack.BackColor = clrTransparent;
            // All three radio buttons are direct children of tabStack, so WinForms treats them as
            // one group. Checking one unchecks the other two on this page only, not the radios on
            // other motor tabs.
            tabStack.Controls.Add(groupBox4);
            tabStack.Controls.Add(btnLowerStack);
            tabStack.Controls.Add(btnRaiseStack);
            tabStack.Controls.Add(radioStackSteps);
            tabStack.Controls.Add(radioStackMm);
            tabStack.Controls.Add(radioStackTray);
            tabStack.Controls.Add(textStackMove);
            tabStack.Controls.Add(labelStackMove);
            tabStack.Controls.Add(checkStackManual);
            tabStack.Controls.Add(textStackPos);
            tabStack.Controls.Add(labelStackPos);
            tabStack.Controls.Add(buttonStackDefault);
            tabStack.Controls.Add(buttonSetTray10Pos);
            tabStack.Controls.Add(buttonSetTray1Pos);
            tabStack.Location = new System.Drawing.Point(4, 22);
            tabStack.Name = "tabStack";
            tabStack.Padding = new System.Windows.Forms.Padding(3);
            tabStack.Size = new System.Drawing.Size(511, 189);
            tabStack.Text = "Stack";
            // Each of the four motor pages gets its own copy of the device pair. A handler whose
            // sender sits directly on the page can reach the pair through sender.Parent.
            tabStack.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // groupBox4
            //	
            Button buttonStackAtDatum = new Button();
            Button buttonStackStall = new Button();
            Button buttonStackDoor = new Button();
            Button buttonStackSens4 = new Button();
            groupBox4.Controls.Add(buttonStackAtDatum);
            groupBox4.Controls.Add(buttonStackStall);
            groupBox4.Controls.Add(buttonStackDoor);
            groupBox4.Controls.Add(buttonStackSens4);
            groupBox4.Location = new System.Drawing.Point(252, 97);
            groupBox4.Name = "groupStackSensors";
            groupBox4.Size = new System.Drawing.Size(243, 79);
            groupBox4.TabStop = false;
            groupBox4.Text = "Sensors";
            // 
            // buttonStackSens4
            //
            buttonStackSens4.FlatStyle = FlatStyle.Flat;
            buttonStackSens4.Location = new System.Drawing.Point(181, 38);
            buttonStackSens4.Name = "buttonStackSens4";
            buttonStackSens4.Size = new System.Drawing.Size(48, 23);
            buttonStackSens4.UseVisualStyleBackColor = true;

            // buttonStackDoor
            //
            buttonStackDoor.BackColor = System.Drawing.SystemColors.Control;
            buttonStackDoor.FlatStyle = FlatStyle.Flat;
            buttonStackDoor.Location = new System.Drawing.Point(127, 38);
            buttonStackDoor.Name = "buttonStackDoor";
            buttonStackDoor.Size = new System.Drawing.Size(48, 23);
            buttonStackDoor.Text = "Door";
            buttonStackDoor.UseVisualStyleBackColor = false;
            // 
            // buttonStackStall
            // 
            buttonStackStall.FlatStyle = FlatStyle.Flat;
            buttonStackStall.Location = new System.Drawing.Point(73, 38);
            buttonStackStall.Name = "buttonStackStall";
            buttonStackStall.Size = new System.Drawing.Size(48, 23);
            buttonStackStall.Text = "Stall";
            buttonStackStall.UseVisualStyleBackColor = true;

            // buttonStackAtDatum
            // 
            buttonStackAtDatum.FlatStyle = FlatStyle.Flat;
            buttonStackAtDatum.Location = new System.Drawing.Point(19, 38);
            // The Name "buttonStackDatum" differs from the variable name buttonStackAtDatum.
            // Name-based lookups have to use the Name string.
            buttonStackAtDatum.Name = "buttonStackDatum";
            buttonStackAtDatum.Size = new System.Drawing.Size(48, 23);
            buttonStackAtDatum.Text = "Datum";
            buttonStackAtDatum.UseVisualStyleBackColor = true;

            // btnLowerStack
            btnLowerStack.Location = new System.Drawing.Point(103, 129);
            btnLowerStack.Name = "btnLowerStack";
            btnLowerStack.Size = new System.Drawing.Size(75, 23);
            btnLowerStack.Text = "Lower";
            btnLowerStack.UseVisualStyleBackColor = true;
            btnLowerStack.Click += new EventHandler(this.OnMoveStackClick);
            // 
            // btnRaiseStack
            // 
            btnRaiseStack.Location = new System.Drawing.Point(16, 129);
            btnRaiseStack.Name = "btnRaiseStack";
            btnRaiseStack.Size = new System.Drawing.Size(75, 23);
            btnRaiseStack.Text = "Raise";
            btnRaiseStack.UseVisualStyleBackColor = true;
            btnRaiseStack.Click += new EventHandler(this.OnMoveStackClick);
            // 
            // radioStackSteps
            // 
            radioStackSteps.AutoSize = true;
            // The unit radios run tray at x=35, mm at 83 and steps at 130, all at y=97, just under
            // the Move box.
            radioStackSteps.Location = new System.Drawing.Point(130, 97);
            radioStackSteps.Name = "radioStackSteps";
            radioStackSteps.Size = new System.Drawing.Size(50, 17);
            radioStackSteps.Text = "steps";
            radioStackSteps.UseVisualStyleBackColor = true;
            // 
            // radioStackMm
            // 
            radioStackMm.AutoSize = true;
            radioStackMm.Location = new System.Drawing.Point(83, 97);
            radioStackMm.Name = "radioStackMm";
            radioStackMm.Size = new System.Drawing.Size(41, 17);
            radioStackMm.Text = "mm";
            radioStackMm.UseVisualStyleBackColor = true;
            // 
            // radioStackTray
            // 
            radioStackTray.AutoSize = true;
            radioStackTray.Location = new System.Drawing.Point(35, 97);
            radioStackTray.Name = "radioStackTray";
            // The "tray" unit is checked by default, and it is the only checked radio on this
            // page. The Move box's default of "1" is therefore read against this unit until the
            // user picks another.
            radioStackTray.Checked = true;
            radioStackTray.Size = new System.Drawing.Size(42, 17);
            radioStackTray.TabStop = true;
            radioStackTray.Text = "tray";
            radioStackTray.UseVisualStyleBackColor = true;

            // textStackMove
            // 
            textStackMove.Location = new System.Drawing.Point(56, 71);
            textStackMove.Name = "textStackMove";
            textStackMove.Size = new System.Drawing.Size(100, 20);
            textStackMove.Text = "1";

            // labelStackMove
            // 
            labelStackMove.AutoSize = true;
            labelStackMove.Location = new System.Drawing.Point(13, 74);
            labelStackMove.Name = "labelStackMove";
            labelStackMove.Size = new System.Drawing.Size(34, 13);
            labelStackMove.Text = "Move";

            // checkStackManual
            // 
            checkStackManual.AutoSize = true;
            // Every motor page puts its Manual Entry check box at (198, 53), between the Move row
            // and the top button row.
            checkStackManual.Location = new System.Drawing.Point(198, 53);
            checkStackManual.Name = "checkStackManual";
            checkStackManual.Size = new System.Drawing.Size(88, 17);
            checkStackManual.Text = "Manual Entry";
            checkStackManual.UseVisualStyleBackColor = true;
            // All four Manual Entry check boxes share OnCheckManualClick. Each sits directly on a
            // different motor page, so the sender's Parent identifies which motor was clicked.
            checkStackManual.Click += new EventHandler(this.OnCheckManualClick);

            // textStackPos
            // 
            textStackPos.Enabled = false;
            textStackPos.Location = new System.Drawing.Point(56, 15);
            textStackPos.Name = "textStackPos";
            textStackPos.Size = new System.Drawing.Size(100, 20);

            // labelStackPos
            // 
            labelStackPos.AutoSize = true;
            labelStackPos.Location = new System.Drawing.Point(6, 18);
            labelStackPos.Name = "labelStackPos";
            labelStackPos.Size = new System.Drawing.Size(44, 13);
            labelStackPos.Text = "Position";
            // 
            // buttonStackDefault
            // 
            buttonStackDefault.Location = new System.Drawing.Point(404, 12);
            buttonStackDefault.Name = "btnStackDefault";
            buttonStackDefault.Size = new System.Drawing.Size(100, 23);
            buttonStackDefault.Text = "Reset Default";
            buttonStackDefault.UseVisualStyleBackColor = true;
            // All four Reset Default buttons share OnDefaultCalibClick. Their Names differ
            // (btnStackDefault, btnTrayDefault, btnElevDefault, btnSealDefault), and so do their
            // parent pages.
            buttonStackDefault.Click += new EventHandler(this.OnDefaultCalibClick);

            // buttonSetTray10Pos
            // 
            buttonSetTray10Pos.Location = new System.Drawing.Point(298, 12);
            buttonSetTray10Pos.Name = "btnSetTray10Pos";
            buttonSetTray10Pos.Size = new System.Drawing.Size(100, 23);
            // The caption comes from GetMaxInputSampleTrays. If it returns 8, the button reads
            // "Set Tray 8". The Name stays "btnSetTray10Pos" whatever the count.
            buttonSetTray10Pos.Text = "Set Tray " + GetMaxInputSampleTrays();
            buttonSetTray10Pos.UseVisualStyleBackColor = true;
            buttonSetTray10Pos.Click += new EventHandler(this.OnSetStackPosClick);

            // buttonSetTray1Pos
            // 
            buttonSetTray1Pos.Location = new System.Drawing.Point(192, 12);
            buttonSetTray1Pos.Name = "btnSetTray1Pos";
            buttonSetTray1Pos.Size = new System.Drawing.Size(100, 23);
            buttonSetTray1Pos.Text = "Set Tray 1";
            buttonSetTray1Pos.UseVisualStyleBackColor = true;
            // Both Set Tray buttons share OnSetStackPosClick and differ by the Names
            // "btnSetTray1Pos" and "btnSetTray10Pos".
            buttonSetTray1Pos.Click += new EventHandler(this.OnSetStackPosClick);

            // Tray motor controls -----------------------------------
            GroupBox groupBox1 = new GroupBox();
            Button btnMoveTrayOut = new Button();
            Button btnMoveTrayIn = new Button();
            Button btnTrayDefault = new Button();
            Button btnSetTube1Pos = new Button();
            Button btnSetTube10Pos = new Button();
            Button btnTrayEngage = new Button();
            Button buttonGotoEngagePos = new Button();
            RadioButton radioTraySteps = new RadioButton();
            RadioButton radioTrayMm = new RadioButton();
            RadioButton radioTrayTube = new RadioButton();
            CheckBox checkTrayManual = new CheckBox();
            TextBox textTrayPos = new TextBox();
            TextBox textTrayMove = new TextBox();
            Label label1TrayMove = new Label();
            Label label1TrayPos = new Label();

            // tabTray
            // 
            tabTray.Controls.Add(groupBox1);
            tabTray.Controls.Add(btnMoveTrayOut);
            tabTray.Controls.Add(btnMoveTrayIn);
            tabTray.Controls.Add(radioTraySteps);
            tabTray.Controls.Add(radioTrayMm);
            tabTray.Controls.Add(radioTrayTube);
            tabTray.Controls.Add(textTrayMove);
            tabTray.Controls.Add(label1TrayMove);
            tabTray.Controls.Add(checkTrayManual);
            tabTray.Controls.Add(textTrayPos);
            tabTray.Controls.Add(label1TrayPos);
            tabTray.Controls.Add(btnTrayDefault);
            tabTray.Controls.Add(btnSetTube1Pos);
            tabTray.Controls.Add(btnSetTube10Pos);
            tabTray.Controls.Add(btnTrayEngage);
            tabTray.Controls.Add(buttonGotoEngagePos);
            // Location, Padding and Size are copied from tabStack. This only works because
            // tabStack's values were set earlier in the method; if these lines ran before that,
            // they would copy defaults.
            tabTray.Location = tabStack.Location;
            tabTray.Name = "tabTray";
            tabTray.Padding = tabStack.Padding;
            tabTray.Size = tabStack.Size;
            // TabIndex sets keyboard tab order among sibling controls. Giving the pages 1, 2 and 3
            // does not change their place in the tab strip.
            tabTray.TabIndex = 1;
            tabTray.Text = "Tray";
            tabTray.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // groupBox1
            // 
            Button buttonTrayStall = new Button();
            Button buttonTrayDatum = new Button();
            Button buttonTrayPresent = new Button();
            Button buttonTraySens4 = new Button();
            groupBox1.Controls.Add(buttonTraySens4);
            groupBox1.Controls.Add(buttonTrayPresent);
            groupBox1.Controls.Add(buttonTrayDatum);
            groupBox1.Controls.Add(buttonTrayStall);
            groupBox1.Location = new System.Drawing.Point(252, 97);
            groupBox1.Name = "groupTraySensors";
            groupBox1.Size = new System.Drawing.Size(243, 79);
            // Among the four sensor groups, this is the only one given an explicit TabIndex.
            groupBox1.TabIndex = 40;
            groupBox1.TabStop = false;
            groupBox1.Text = "Sensors";
            // 
            // buttonTraySens4
            // 
            buttonTraySens4.FlatStyle = FlatStyle.Flat;
            buttonTraySens4.Location = new System.Drawing.Point(181, 38);
            buttonTraySens4.Name = "buttonTraySens4";
            buttonTraySens4.Size = new System.Drawing.Size(48, 23);
            buttonTraySens4.UseVisualStyleBackColor = true;
 
            // buttonTrayPresent
            // 
            buttonTrayPresent.FlatStyle = FlatStyle.Flat;
            buttonTrayPresent.BackColor = System.Drawing.SystemColors.Control;
            buttonTrayPresent.Location = new System.Drawing.Point(127, 38);
            buttonTrayPresent.Name = "buttonTrayPresent";
            buttonTrayPresent.Size = new System.Drawing.Size(48, 23);
            buttonTrayPresent.Text = "Tray";
            buttonTrayPresent.UseVisualStyleBackColor = false;
            // 
            // buttonTrayDatum
            // 
            buttonTrayDatum.FlatStyle = FlatStyle.Flat;
            buttonTrayDatum.Location = new System.Drawing.Point(73, 38);
            buttonTrayDatum.Name = "buttonTrayDatum";
            buttonTrayDatum.Size = new System.Drawing.Size(48, 23);
            buttonTrayDatum.Text = "Datum";
            buttonTrayDatum.UseVisualStyleBackColor = true;
            // 
            // buttonTrayStall
            // 
            buttonTrayStall.FlatStyle = FlatStyle.Flat;
            buttonTrayStall.Location = new System.Drawing.Point(19, 38);
            buttonTrayStall.Name = "buttonTrayStall";
            buttonTrayStall.Size = new System.Drawing.Size(48, 23);
            buttonTrayStall.Text = "Stall";
            buttonTrayStall.UseVisualStyleBackColor = true;
            // 
            // btnMoveTrayOut
            // 
            btnMoveTrayOut.Location = new System.Drawing.Point(103, 129);
            btnMoveTrayOut.Name = "btnMoveTrayOut";
            btnMoveTrayOut.Size = new System.Drawing.Size(75, 23);
            btnMoveTrayOut.Text = "Move Out";
            btnMoveTrayOut.UseVisualStyleBackColor = true;
            btnMoveTrayOut.Click += new EventHandler(this.OnMoveTrayClick);
            // 
            // btnMoveTrayIn
            // 
            btnMoveTrayIn.Location = new System.Drawing.Point(16, 129);
            btnMoveTrayIn.Name = "btnMoveTrayIn";
            btnMoveTrayIn.Size = new System.Drawing.Size(75, 23);
            btnMoveTrayIn.Text = "Move In";
            btnMoveTrayIn.UseVisualStyleBackColor = true;
            btnMoveTrayIn.Click += new EventHandler(this.OnMoveTrayClick);
            // 
            // radioTraySteps
            // 
            radioTraySteps.AutoSize = true;
            radioTraySteps.Location = new System.Drawing.Point(130, 97);
            radioTraySteps.Name = "radioTraySteps";
            radioTraySteps.Size = new System.Drawing.Size(50, 17);
            radioTraySteps.Text = "steps";
            radioTraySteps.UseVisualStyleBackColor = true;
            // 
            // radioTrayMm
            // 
            radioTrayMm.AutoSize = true;
            radioTrayMm.Location = new System.Drawing.Point(83, 97);
            radioTrayMm.Name = "radioTrayMm";
            radioTrayMm.Size = new System.Drawing.Size(41, 17);
            radioTrayMm.Text = "mm";
            radioTrayMm.UseVisualStyleBackColor = true;
            // 
            // radioTrayTube
            // 
            radioTrayTube.AutoSize = true;
            radioTrayTube.Location = new System.Drawing.Point(35, 97);
            radioTrayTube.Name = "radioTrayTube";
            // "tube" is the default unit on the Tray page, matching the Set Tube buttons. Its Move
            // box also defaults to "1".
            radioTrayTube.Checked = true;
            radioTrayTube.Size = new System.Drawing.Size(46, 17);
            radioTrayTube.TabStop = true;
            radioTrayTube.Text = "tube";
            radioTrayTube.UseVisualStyleBackColor = true;
            // 
            // textTrayMove
            // 
            textTrayMove.Location = new System.Drawing.Point(56, 71);
            textTrayMove.Name = "textTrayMove";
            textTrayMove.Size = new System.Drawing.Size(100, 20);
            textTrayMove.Text = "1";
            // 
            // label1TrayMove
            // 
            label1TrayMove.AutoSize = true;
            label1TrayMove.Location = new System.Drawing.Point(13, 74);
            label1TrayMove.Name = "label1TrayMove";
            label1TrayMove.Size = new System.Drawing.Size(34, 13);
            label1TrayMove.Text = "Move";
            // 
            // checkTrayManual
            // 
            checkTrayManual.AutoSize = true;
            checkTrayManual.Location = new System.Drawing.Point(198, 53);
            checkTrayManual.Name = "checkTrayManual";
            checkTrayManual.Size = new System.Drawing.Size(88, 17);
            checkTrayManual.Text = "Manual Entry";
            checkTrayManual.UseVisualStyleBackColor = true;
            checkTrayManual.Click += new EventHandler(this.OnCheckManualClick);

            // textTrayPos
            // 
            textTrayPos.Enabled = false;
            textTrayPos.Location = new System.Drawing.Point(56, 15);
            textTrayPos.Name = "textTrayPos";
            textTrayPos.Size = new System.Drawing.Size(100, 20);
            // 
            // label1TrayPos
            // 
            label1TrayPos.AutoSize = true;
            label1TrayPos.Location = new System.Drawing.Point(6, 18);
            label1TrayPos.Name = "label1TrayPos";
            label1TrayPos.Size = new System.Drawing.Size(44, 13);
            label1TrayPos.Text = "Position";

            // btnTrayDefault
            // 
            btnTrayDefault.Location = new System.Drawing.Point(404, 12);
            btnTrayDefault.Name = "btnTrayDefault";
            btnTrayDefault.Size = new System.Drawing.Size(100, 23);
            btnTrayDefault.Text = "Reset Default";
            btnTrayDefault.UseVisualStyleBackColor = true;
            btnTrayDefault.Click += new EventHandler(this.OnDefaultCalibClick);

            // btnSetTube1Pos
            btnSetTube1Pos.Location = new System.Drawing.Point(298, 12);
            btnSetTube1Pos.Name = "btnSetTube1Pos";
            btnSetTube1Pos.Size = new System.Drawing.Size(100, 23);
            btnSetTube1Pos.Text = "Set Tube 1";
            btnSetTube1Pos.UseVisualStyleBackColor = true;
            // Set Tube 1, Set Tube 10 and Engage Tray share OnSetTrayPosClick. These three buttons
            // are told apart only by Name and Text.
            btnSetTube1Pos.Click += new EventHandler(this.OnSetTrayPosClick);

            // btnSetTube10Pos
            btnSetTube10Pos.Location = new System.Drawing.Point(298, 49);
            btnSetTube10Pos.Name = "btnSetTube10Pos";
            btnSetTube10Pos.Size = new System.Drawing.Size(100, 23);
            btnSetTube10Pos.Text = "Set Tube 10";
            btnSetTube10Pos.UseVisualStyleBackColor = true;
            btnSetTube10Pos.Click += new EventHandler(this.OnSetTrayPosClick);

            // btnTrayEngage
            btnTrayEngage.Location = new System.Drawing.Point(192, 12);
            btnTrayEngage.Name = "btnTrayEngage";
            btnTrayEngage.Size = new System.Drawing.Size(100, 23);
            btnTrayEngage.Text = "Engage Tray";
            btnTrayEngage.UseVisualStyleBackColor = true;
            // Written without "this.", but it binds the same instance method, OnSetTrayPosClick.
            btnTrayEngage.Click+=new EventHandler(OnSetTrayPosClick);

            // buttonGoto Engage tray
            buttonGotoEngagePos.Location = new System.Drawing.Point(404, 49);
            buttonGotoEngagePos.Name = "btnGotoEngagePos";
            buttonGotoEngagePos.Size = new System.Drawing.Size(100, 23);
            buttonGotoEngagePos.TabIndex = 41;
            buttonGotoEngagePos.Text = "Goto Engage";
            buttonGotoEngagePos.UseVisualStyleBackColor = true;
            buttonGotoEngagePos.Click += new EventHandler(this.OnGotoEngageClick);

            // Elev motor controls -----------------------------------
            GroupBox groupBox5 = new GroupBox();
            Button btnElevLower = new Button();
            Button btnElevRaise = new Button();
            Button btnElevDefault = new Button();
            Button btnElevTubeUp = new Button();
            Button btnElevTubePresent = new Button();
            RadioButton radioElevSteps = new RadioButton();
            RadioButton radioElevMm = new RadioButton();
            CheckBox checkElevManual = new CheckBox();
            TextBox textElevMove = new TextBox();
            TextBox textElevPos = new TextBox();
            Label labelElevMove = new Label();
            Label labelElevPos = new Label();
            Button buttonGotoTubeDetect = new Button();

            // tabElev
            // 
            tabElev.Controls.Add(groupBox5);
            tabElev.Controls.Add(btnElevLower);
            tabElev.Controls.Add(btnElevRaise);
            tabElev.Controls.Add(radioElevSteps);
            tabElev.Controls.Add(radioElevMm);
            tabElev.Controls.Add(textElevMove);
            tabElev.Controls.Add(labelElevMove);
            tabElev.Controls.Add(checkElevManual);
            tabElev.Controls.Add(textElevPos);
            tabElev.Controls.Add(labelElevPos);
            tabElev.Controls.Add(btnElevDefault);
            tabElev.Controls.Add(btnElevTubeUp);
            tabElev.Controls.Add(btnElevTubePresent);
            tabElev.Controls.Add(buttonGotoTubeDetect);
            // Location and Size are copied from tabStack, but Padding is not. This page therefore
            // keeps the default Padding, unlike the Tray page.
            tabElev.Location = tabStack.Location;
            tabElev.Name = "tabElev";
            tabElev.Size = tabStack.Size;
            tabElev.TabIndex = 2;
            tabElev.Text = "Tube Lift";
            tabElev.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // groupBox5
            // 
            Button buttonElevStall = new Button();
            Button buttonElevDown = new Button();
            // The sensor captions TPC and TPH are used as they stand. With Stall and Down, they
            // make up this page's four indicators.
            Button buttonElevTubeC = new Button();
            Button buttonElevTubeH = new Button();
            groupBox5.Controls.Add(buttonElevTubeH);
            groupBox5.Controls.Add(buttonElevTubeC);
            groupBox5.Controls.Add(buttonElevDown);
            groupBox5.Controls.Add(buttonElevStall);
            groupBox5.Location = new System.Drawing.Point(252, 97);
            groupBox5.Name = "groupElevSensors";
            groupBox5.Size = new System.Drawing.Size(243, 79);
            groupBox5.TabStop = false;
            groupBox5.Text = "Sensors";
            // 
            // buttonElevTubeH
            //
            buttonElevTubeH.FlatStyle = FlatStyle.Flat;
            buttonElevTubeH.Location = new System.Drawing.Point(181, 38);
            buttonElevTubeH.Name = "buttonElevTubeH";
            buttonElevTubeH.Size = new System.Drawing.Size(48, 23);
            buttonElevTubeH.Text = "TPH";
            buttonElevTubeH.UseVisualStyleBackColor = true;

            // buttonElevTubeC
            //
            buttonElevTubeC.BackColor = System.Drawing.SystemColors.Control;
            buttonElevTubeC.FlatStyle = FlatStyle.Flat;
            buttonElevTubeC.Location = new System.Drawing.Point(127, 38);
            buttonElevTubeC.Name = "buttonElevTubeC";
            buttonElevTubeC.Size = new System.Drawing.Size(48, 23);
            buttonElevTubeC.Text = "TPC";
            buttonElevTubeC.UseVisualStyleBackColor = false;
            // 
            // buttonElevDown
            // 
            buttonElevDown.FlatStyle = FlatStyle.Flat;
            buttonElevDown.Location = new System.Drawing.Point(73, 38);
            buttonElevDown.Name = "buttonElevDown";
            buttonElevDown.Size = new System.Drawing.Size(48, 23);
            buttonElevDown.Text = "Down";
            buttonElevDown.UseVisualStyleBackColor = true;
            // 
            // buttonElevStall
            // 
            buttonElevStall.FlatStyle = FlatStyle.Flat;
            buttonElevStall.Location = new System.Drawing.Point(19, 38);
            buttonElevStall.Name = "buttonElevStall";
            buttonElevStall.Size = new System.Drawing.Size(48, 23);
            buttonElevStall.Text = "Stall";
            buttonElevStall.UseVisualStyleBackColor = true;

            // btnElevLower
            // 
            btnElevLower.Location = new System.Drawing.Point(103, 129);
            btnElevLower.Name = "btnElevLower";
            btnElevLower.Size = new System.Drawing.Size(75, 23);
            btnElevLower.Text = "Lower";
            btnElevLower.UseVisualStyleBackColor = true;
            btnElevLower.Click += new EventHandler(this.OnMoveElevClick);
            // 
            // btnElevRaise
            // 
            btnElevRaise.Location = new System.Drawing.Point(16, 129);
            btnElevRaise.Name = "btnElevRaise";
            btnElevRaise.Size = new System.Drawing.Size(75, 23);
            btnElevRaise.Text = "Raise";
            btnElevRaise.UseVisualStyleBackColor = true;
            btnElevRaise.Click += new EventHandler(this.OnMoveElevClick);
            // 
            // radioElevSteps
            // 
            radioElevSteps.AutoSize = true;
            radioElevSteps.Location = new System.Drawing.Point(106, 97);
            radioElevSteps.Name = "radioElevSteps";
            radioElevSteps.Size = new System.Drawing.Size(50, 17);
            radioElevSteps.Text = "steps";
            radioElevSteps.UseVisualStyleBackColor = true;
            // 
            // radioElevMm
            // 
            radioElevMm.AutoSize = true;
            radioElevMm.Location = new System.Drawing.Point(59, 97);
            radioElevMm.Name = "radioElevMm";
            // mm is the default unit here and on the Seal page. The Stack and Tray pages default
            // to their own count units instead.
            radioElevMm.Checked = true;
            radioElevMm.Size = new System.Drawing.Size(41, 17);
            radioElevMm.Text = "mm";
            radioElevMm.UseVisualStyleBackColor = true;
            // 
            // textElevMove
            // 
            textElevMove.Location = new System.Drawing.Point(56, 71);
            textElevMove.Name = "textElevMove";
            textElevMove.Size = new System.Drawing.Size(100, 20);
            // Unlike the fixed "1" and "5" on other pages, this default follows
            // GetMaxInputSampleTrays. If it returns 10, the Move box starts with "10".
            textElevMove.Text = Convert.ToString(GetMaxInputSampleTrays());
            // 
            // labelElevMove
            // 
            labelElevMove.AutoSize = true;
            labelElevMove.Location = new System.Drawing.Point(13, 74);
            labelElevMove.Name = "labelElevMove";
            labelElevMove.Size = new System.Drawing.Size(34, 13);
            labelElevMove.Text = "Move";
            // 
            // checkElevManual
            // 
            checkElevManual.AutoSize = true;
            checkElevManual.Location = new System.Drawing.Point(198, 53);
            checkElevManual.Name = "checkElevManual";
            checkElevManual.Size = new System.Drawing.Size(88, 17);
            checkElevManual.Text = "Manual Entry";
            checkElevManual.UseVisualStyleBackColor = true;
            checkElevManual.Click += new EventHandler(this.OnCheckManualClick);

            // textElevPos
            // 
            textElevPos.Enabled = false;
            textElevPos.Location = new System.Drawing.Point(56, 15);
            textElevPos.Name = "textElevPos";
            textElevPos.Size = new System.Drawing.Size(100, 20);
            // 
            // labelElevPos
            // 
            labelElevPos.AutoSize = true;
            labelElevPos.Location = new System.Drawing.Point(6, 18);
            labelElevPos.Name = "labelElevPos";
            labelElevPos.Size = new System.Drawing.Size(44, 13);
            labelElevPos.Text = "Position";
            // 
            // btnElevDefault
            // 
            btnElevDefault.Location = new System.Drawing.Point(404, 12);
            btnElevDefault.Name = "btnElevDefault";
            btnElevDefault.Size = new System.Drawing.Size(100, 23);
            btnElevDefault.Text = "Reset Default";
            btnElevDefault.UseVisualStyleBackColor = true;
            btnElevDefault.Click += new EventHandler(this.OnDefaultCalibClick);

            // btnElevTubeUp
            // 
            btnElevTubeUp.Location = new System.Drawing.Point(298, 12);
            btnElevTubeUp.Name = "btnElevTubeUp";
            btnElevTubeUp.Size = new System.Drawing.Size(100, 23);
            btnElevTubeUp.Text = "Tube Up";
            btnElevTubeUp.UseVisualStyleBackColor = true;
            // Tube Up and Tube Present share OnSetElevPosClick and are told apart only by Name and
            // Text.
            btnElevTubeUp.Click += new EventHandler(this.OnSetElevPosClick);

            // btnElevTubePresent
            // 
            btnElevTubePresent.Location = new System.Drawing.Point(192, 12);
            btnElevTubePresent.Name = "btnElevTubePresent";
            btnElevTubePresent.Size = new System.Drawing.Size(100, 23);
            btnElevTubePresent.Text = "Tube Present";
            btnElevTubePresent.UseVisualStyleBackColor = true;
            btnElevTubePresent.Click += new EventHandler(this.OnSetElevPosClick);

            // buttonGoto Tube Detect
            buttonGotoTubeDetect.Location = new System.Drawing.Point(404, 49);
            buttonGotoTubeDetect.Name = "btnGotoTubeDetect";
            buttonGotoTubeDetect.Size = new System.Drawing.Size(100, 23);
            buttonGotoTubeDetect.TabIndex = 41;
            buttonGotoTubeDetect.Text = "Goto Detect";
            buttonGotoTubeDetect.UseVisualStyleBackColor = true;
            // Goto Detect sits at (404, 49), under Reset Default, and has a handler of its own, as
            // Goto Engage does on the Tray page.
            buttonGotoTubeDetect.Click += new EventHandler(this.OnGotoTubeDetectClick);

            // Seal motor controls -----------------------------------
            GroupBox groupBox3 = new GroupBox();
            Button btnMoveUnseal = new Button();
            Button btnMoveSeal = new Button();
            Button btnSealDefault = new Button();
            Button btnSealSet = new Button();
            Button btnUnsealSet = new Button();
            RadioButton radioSealSteps = new RadioButton();
            RadioButton radioSealMm = new RadioButton();
            CheckBox checkSealManual = new CheckBox();
            TextBox textSealMove = new TextBox();
            TextBox textSealPos = new TextBox();
            Label labelSealMove = new Label();
            Label labelSealPosition = new Label();

            // tabSeal
            // 
            tabSeal.Controls.Add(groupBox3);
            tabSeal.Controls.Add(btnMoveUnseal);
            tabSeal.Controls.Add(btnMoveSeal);
            tabSeal.Controls.Add(radioSealSteps);
            tabSeal.Controls.Add(radioSealMm);
            tabSeal.Controls.Add(textSealMove);
            tabSeal.Controls.Add(labelSealMove);
            tabSeal.Controls.Add(checkSealManual);
            tabSeal.Controls.Add(textSealPos);
            tabSeal.Controls.Add(labelSealPosition);
            tabSeal.Controls.Add(btnSealDefault);
            tabSeal.Controls.Add(btnSealSet);
            tabSeal.Controls.Add(btnUnsealSet);
            // As with the Tube Lift page, Padding is not copied from tabStack, only Location and
            // Size.
            tabSeal.Location = tabStack.Location;
            tabSeal.Name = "tabSeal";
            tabSeal.Size = tabStack.Size;
            tabSeal.TabIndex = 3;
            tabSeal.Text = "Seal";
            tabSeal.Tag = new KeyValuePair<string, string>(sDevice, sComponent);

            // groupBox3
            // 
            Button buttonSealStall = new Button();
            Button buttonSealUnseal = new Button();
            Button buttonSealSeal = new Button();
            Button buttonSealSens4 = new Button();
            groupBox3.Controls.Add(buttonSealSens4);
            groupBox3.Controls.Add(buttonSealSeal);
            groupBox3.Controls.Add(buttonSealUnseal);
            groupBox3.Controls.Add(buttonSealStall);
            groupBox3.Location = new System.Drawing.Point(252, 97);
            groupBox3.Name = "groupSealSensors";
            groupBox3.Size = new System.Drawing.Size(243, 79);
            groupBox3.TabStop = false;
            groupBox3.Text = "Sensors";
            // 
            // buttonSealSens4
            // 
            buttonSealSens4.FlatStyle = FlatStyle.Flat;
            buttonSealSens4.Location = new System.Drawing.Point(181, 38);
            buttonSealSens4.Name = "buttonSealSens4";
            buttonSealSens4.Size = new System.Drawing.Size(48, 23);
            buttonSealSens4.UseVisualStyleBackColor = true;
 
            // buttonSealSeal
            // 
            buttonSealSeal.FlatStyle = FlatStyle.Flat;
            buttonSealSeal.BackColor = System.Drawing.SystemColors.Control;
            buttonSealSeal.Location = new System.Drawing.Point(127, 38);
            buttonSealSeal.Name = "buttonSealSeal";
            // The Seal sensor buttons are 50 wide instead of 48 but keep the same 54-pixel
            // positions. This narrows the gaps to 4 pixels, for example 19 to 69 and then 73 to
            // 123.
            buttonSealSeal.Size = new System.Drawing.Size(50, 23);
            buttonSealSeal.Text = "Seal";
            buttonSealSeal.UseVisualStyleBackColor = false;
            // 
            // buttonSealUnseal
            // 
            buttonSealUnseal.FlatStyle = FlatStyle.Flat;
            buttonSealUnseal.Location = new System.Drawing.Point(73, 38);
            buttonSealUnseal.Name = "buttonSealUnseal";
            buttonSealUnseal.Size = new System.Drawing.Size(50, 23);
            buttonSealUnseal.Text = "Unseal";
            buttonSealUnseal.UseVisualStyleBackColor = true;
            // 
            // buttonSealStall
            // 
            buttonSealStall.FlatStyle = FlatStyle.Flat;
            buttonSealStall.Location = new System.Drawing.Point(19, 38);
            buttonSealStall.Name = "buttonSealStall";
            buttonSealStall.Size = new System.Drawing.Size(50, 23);
            buttonSealStall.Text = "Stall";
            buttonSealStall.UseVisualStyleBackColor = true;

            // btnMoveUnseal
            // 
            btnMoveUnseal.Location = new System.Drawing.Point(103, 129);
            btnMoveUnseal.Name = "btnMoveUnseal";
            btnMoveUnseal.Size = new System.Drawing.Size(75, 23);
            btnMoveUnseal.Text = "Unseal";
            btnMoveUnseal.UseVisualStyleBackColor = true;
            btnMoveUnseal.Click += new EventHandler(this.OnMoveSealClick);
            // 
            // btnMoveSeal
            // 
            btnMoveSeal.Location = new System.Drawing.Point(16, 129);
            btnMoveSeal.Name = "btnMoveSeal";
            btnMoveSeal.Size = new System.Drawing.Size(75, 23);
            btnMoveSeal.Text = "Seal";
            btnMoveSeal.UseVisualStyleBackColor = true;
            btnMoveSeal.Click += new EventHandler(this.OnMoveSealClick);
            // 
            // radioSealSteps
            // 
            radioSealSteps.AutoSize = true;
            radioSealSteps.Location = new System.Drawing.Point(106, 97);
            radioSealSteps.Name = "radioSealSteps";
            radioSealSteps.Size = new System.Drawing.Size(50, 17);
            radioSealSteps.Text = "steps";
            radioSealSteps.UseVisualStyleBackColor = true;
            // 
            // radioSealMm
            // 
            radioSealMm.AutoSize = true;
            radioSealMm.Location = new System.Drawing.Point(59, 97);
            radioSealMm.Name = "radioSealMm";
            radioSealMm.Checked = true;
            radioSealMm.Size = new System.Drawing.Size(41, 17);
            radioSealMm.Text = "mm";
            radioSealMm.UseVisualStyleBackColor = true;
            // 
            // textSealMove
            // 
            textSealMove.Location = new System.Drawing.Point(56, 71);
            textSealMove.Name = "textSealMove";
            textSealMove.Size = new System.Drawing.Size(100, 20);
            // The Seal move amount defaults to "5" in the default mm unit.
            textSealMove.Text = "5";
            // 
            // labelSealMove
            // 
            labelSealMove.AutoSize = true;
            labelSealMove.Location = new System.Drawing.Point(13, 74);
            labelSealMove.Name = "labelSealMove";
            labelSealMove.Size = new System.Drawing.Size(34, 13);
            labelSealMove.Text = "Move";
            // 
            // checkSealManual
            // 
            checkSealManual.AutoSize = true;
            checkSealManual.Location = new System.Drawing.Point(198, 53);
            checkSealManual.Name = "checkSealManual";
            checkSealManual.Size = new System.Drawing.Size(88, 17);
            checkSealManual.Text = "Manual Entry";
            checkSealManual.UseVisualStyleBackColor = true;
            checkSealManual.Click += new EventHandler(this.OnCheckManualClick);
            // 
            // textSealPos
            // 
            textSealPos.Enabled = false;
            textSealPos.Location = new System.Drawing.Point(56, 15);
            textSealPos.Name = "textSealPos";
            textSealPos.Size = new System.Drawing.Size(100, 20);
            // 
            // labelSealPosition
            // 
            labelSealPosition.AutoSize = true;
            labelSealPosition.Location = new System.Drawing.Point(6, 18);
            labelSealPosition.Name = "labelSealPosition";
            labelSealPosition.Size = new System.Drawing.Size(44, 13);
            labelSealPosition.Text = "Position";
            // 
            // btnSealDefault
            // 
            btnSealDefault.Location = new System.Drawing.Point(404, 12);
            btnSealDefault.Name = "btnSealDefault";
            btnSealDefault.Size = new System.Drawing.Size(100, 23);
            btnSealDefault.Text = "Reset Default";
            btnSealDefault.UseVisualStyleBackColor = true;
            btnSealDefault.Click += new EventHandler(this.OnDefaultCalibClick);
            // 
            // btnSealSet
            // 
            btnSealSet.Location = new System.Drawing.Point(298, 12);
            btnSealSet.Name = "btnSealSet";
            btnSealSet.Size = new System.Drawing.Size(100, 23);
            btnSealSet.Text = "Sealed here";
            btnSealSet.UseVisualStyleBackColor = true;
            // Sealed here and Unsealed here share OnSetSealPosClick and are told apart only by
            // Name and Text.
            btnSealSet.Click += new EventHandler(this.OnSetSealPosClick);
            // 
            // btnUnsealSet
            // 
            btnUnsealSet.Location = new System.Drawing.Point(192, 12);
            btnUnsealSet.Name = "btnUnsealSet";
            btnUnsealSet.Size = new System.Drawing.Size(100, 23);
            btnUnsealSet.Text = "Unsealed here";
            btnUnsealSet.UseVisualStyleBackColor = true;
            btnUnsealSet.Click += new EventHandler(this.OnSetSealPosClick);


            // The tab control is added last, after all four pages are filled. tabMech's children
            // end up in the order Abort, Reset, tray group, tubes group, status group and motor
            // tabs.
            tabMech.Controls.Add(motorTabs);

        }
        #endregion
    }
}
