/*
 * Builds the diagnostics window's controls: a tab control with a system-overview page of
 * instrument identity, counters and clear buttons, and a schematic page hosting an ActiveX
 * schematic beside a right-docked heated-zones panel and a bottom-docked hydrogen panel. Button
 * clicks, tab changes, schematic clicks and form events are routed to handler methods by name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Norrato.TOFDS.Instrument.BonanzaTD.Properties;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    public partial class DiagnosticsForm : Form
    {
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Enabled inside InitializeComponent, so it ticks every 5000 ms (5 s) once the message
        /// loop runs.
        /// </summary>
        private Timer ProgressTimer;

        private TabControl tabDiagnostics;
        private TabPage tabPageSystemOverview;
        private TabPage tabPageSchematic;
        private Panel panelBackground;
        private AxSCHEMATICDISPLAYLib.AxSchematicDisplay axSchematicDisplay;
        private GroupBox groupBoxInstrumentLog;
        private GroupBox groupBoxInstrumentId;
        /// <summary>
        /// DropDownList style limits the choice to listed items; each change calls
        /// OnSelectedInstrumentChanged.
        /// </summary>
        private ComboBox comboBoxInstrumentSelect;
        private Label labelInstrument;
        private Label labelLastMaintenanceLabel;
        private Label labelLastMaintenance;
        private Panel panelHeatedZones;
        private Panel panelHydrogen;
        private Label labelInstrumentSoftwareRevLabel;
        private Label labelInstrumentFirmwareRevLabel;
        private Label labelInstrumentSoftwareRev;
        private Label labelInstrumentFirmwareRev;
        private Label labelInstrumentSerial1;
        private Label labelInstrumentSerial1Label;
        private Button buttonClearInstrumentRuntime;
        private Button buttonClearInstrumentTopValve;
        private Button buttonClearInstrumentBottomValve;
        private Button buttonClearInstrumentTrapFires;
        private Button buttonResetLastMaintenance;
        private Label labelInstrumentOperationalHoursLabel;
        private Label labelInstrumentOperationalHours;
        private Label labelInstrumentTopValveOpsLabel;
        private Label labelInstrumentTopValveOps;
        private Label labelInstrumentBottomValveOpsLabel;
        private Label labelInstrumentBottomValveOps;
        private Label labelInstrumentTrapFiresLabel;
        private Label labelInstrumentTrapFires;
        private Label labelIOExpander;
        private ToolTip toolTips;

        #endregion

        /// <summary>
        /// Layout is suspended while properties are set and resumed once at the end, and the
        /// ActiveX control's OcxState is applied between BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = Properties.Resources.ResourceManager;
            this.components = new System.ComponentModel.Container();
            this.tabDiagnostics = new System.Windows.Forms.TabControl();
            this.tabPageSystemOverview = new System.Windows.Forms.TabPage();
            this.groupBoxInstrumentLog = new System.Windows.Forms.GroupBox();
            this.buttonClearInstrumentRuntime = new System.Windows.Forms.Button();
            this.buttonClearInstrumentTopValve = new System.Windows.Forms.Button();
            this.buttonClearInstrumentBottomValve = new System.Windows.Forms.Button();
            this.buttonClearInstrumentTrapFires = new System.Windows.Forms.Button();
            this.buttonResetLastMaintenance = new System.Windows.Forms.Button();
            this.labelInstrumentOperationalHoursLabel = new System.Windows.Forms.Label();
            this.labelInstrumentOperationalHours = new System.Windows.Forms.Label();
            this.labelInstrumentTopValveOpsLabel = new System.Windows.Forms.Label();
            this.labelInstrumentTopValveOps = new System.Windows.Forms.Label();
            this.labelInstrumentBottomValveOpsLabel = new System.Windows.Forms.Label();
            this.labelInstrumentBottomValveOps = new System.Windows.Forms.Label();
            this.labelInstrumentTrapFiresLabel = new System.Windows.Forms.Label();
            this.labelInstrumentTrapFires = new System.Windows.Forms.Label();
            this.groupBoxInstrumentId = new System.Windows.Forms.GroupBox();
            this.labelInstrumentSoftwareRevLabel = new System.Windows.Forms.Label();
            this.labelInstrumentFirmwareRevLabel = new System.Windows.Forms.Label();
            this.labelInstrumentSoftwareRev = new System.Windows.Forms.Label();
            this.labelInstrumentFirmwareRev = new System.Windows.Forms.Label();
            this.labelInstrumentSerial1 = new System.Windows.Forms.Label();
            this.labelInstrumentSerial1Label = new System.Windows.Forms.Label();
            this.labelIOExpander = new System.Windows.Forms.Label();
            this.comboBoxInstrumentSelect = new System.Windows.Forms.ComboBox();
            this.labelInstrument = new System.Windows.Forms.Label();
            this.labelLastMaintenanceLabel = new System.Windows.Forms.Label();
            this.labelLastMaintenance = new System.Windows.Forms.Label();
            this.tabPageSchematic = new System.Windows.Forms.TabPage();
            this.panelHydrogen = new System.Windows.Forms.Panel();
            this.panelBackground = new System.Windows.Forms.Panel();
            this.axSchematicDisplay = new AxSCHEMATICDISPLAYLib.AxSchematicDisplay();
            this.panelHeatedZones = new System.Windows.Forms.Panel();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.tabDiagnostics.SuspendLayout();
            this.tabPageSystemOverview.SuspendLayout();
            this.groupBoxInstrumentLog.SuspendLayout();
            this.groupBoxInstrumentId.SuspendLayout();
            this.tabPageSchematic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).BeginInit();
            this.SuspendLayout();
            // 
            // tabDiagnostics
            // 
            this.tabDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabDiagnostics.Controls.Add(this.tabPageSystemOverview);
            this.tabDiagnostics.Controls.Add(this.tabPageSchematic);
            this.tabDiagnostics.Dock = System.Windows.Forms.DockStyle.None;
            this.tabDiagnostics.Location = new System.Drawing.Point(5, 5);
            this.tabDiagnostics.Name = "tabDiagnostics";
            this.tabDiagnostics.SelectedIndex = 0;
            this.tabDiagnostics.Size = new System.Drawing.Size(657, 372);
            this.tabDiagnostics.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabDiagnostics.TabIndex = 0;
            this.tabDiagnostics.Multiline = true;
            this.tabDiagnostics.SelectedIndexChanged += new EventHandler(this.OnDiagnosticsSelectedIndexChanged);
            this.tabDiagnostics.Deselecting += new TabControlCancelEventHandler(this.OnTabDeselecting);
            // 
            // tabPageSystemOverview
            // 
            this.tabPageSystemOverview.Controls.Add(this.groupBoxInstrumentLog);
            this.tabPageSystemOverview.Controls.Add(this.groupBoxInstrumentId);
            this.tabPageSystemOverview.Controls.Add(this.labelIOExpander);
            this.tabPageSystemOverview.Location = new System.Drawing.Point(4, 22);
            this.tabPageSystemOverview.Name = "tabPageSystemOverview";
            this.tabPageSystemOverview.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSystemOverview.Size = new System.Drawing.Size(659, 356);
            this.tabPageSystemOverview.TabIndex = 0;
            this.tabPageSystemOverview.Text = "System overview*";
            this.tabPageSystemOverview.UseVisualStyleBackColor = true;
            // 
            // groupBoxInstrumentLog
            // 
            this.groupBoxInstrumentLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxInstrumentLog.Controls.Add(this.buttonClearInstrumentRuntime);
            this.groupBoxInstrumentLog.Controls.Add(this.buttonClearInstrumentTopValve);
            this.groupBoxInstrumentLog.Controls.Add(this.buttonClearInstrumentBottomValve);
            this.groupBoxInstrumentLog.Controls.Add(this.buttonClearInstrumentTrapFires);
            this.groupBoxInstrumentLog.Controls.Add(this.buttonResetLastMaintenance);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentOperationalHoursLabel);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentOperationalHours);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentTopValveOpsLabel);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentTopValveOps);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentBottomValveOpsLabel);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentBottomValveOps);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentTrapFiresLabel);
            this.groupBoxInstrumentLog.Controls.Add(this.labelInstrumentTrapFires);
            this.groupBoxInstrumentLog.Controls.Add(this.labelLastMaintenanceLabel);
            this.groupBoxInstrumentLog.Controls.Add(this.labelLastMaintenance);
            this.groupBoxInstrumentLog.Location = new System.Drawing.Point(8, 143);
            this.groupBoxInstrumentLog.Name = "groupBoxInstrumentLog";
            this.groupBoxInstrumentLog.Size = new System.Drawing.Size(643, 175);
            this.groupBoxInstrumentLog.TabIndex = 0;
            this.groupBoxInstrumentLog.TabStop = false;
            this.groupBoxInstrumentLog.Text = "Instrument log*";
            this.groupBoxInstrumentLog.Visible = true;
            // 
            // buttonClearInstrumentRuntime
            // 
            this.buttonClearInstrumentRuntime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearInstrumentRuntime.Location = new System.Drawing.Point(500, 25);
            this.buttonClearInstrumentRuntime.Name = "buttonClearInstrumentRuntime";
            this.buttonClearInstrumentRuntime.Size = new System.Drawing.Size(140, 23);
            this.buttonClearInstrumentRuntime.TabIndex = 1;
            this.buttonClearInstrumentRuntime.Text = "Clear run time*";
            this.buttonClearInstrumentRuntime.UseVisualStyleBackColor = true;
            this.buttonClearInstrumentRuntime.Click += new System.EventHandler(this.OnClearRuntimeClick);
            // 
            // buttonClearInstrumentTopValve
            // 
            this.buttonClearInstrumentTopValve.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearInstrumentTopValve.Location = new System.Drawing.Point(500, 50);
            this.buttonClearInstrumentTopValve.Name = "buttonClearInstrumentTopValve";
            this.buttonClearInstrumentTopValve.Size = new System.Drawing.Size(140, 23);
            this.buttonClearInstrumentTopValve.TabIndex = 1;
            this.buttonClearInstrumentTopValve.Text = "Clear top valve*";
            this.buttonClearInstrumentTopValve.UseVisualStyleBackColor = true;
            this.buttonClearInstrumentTopValve.Click += new System.EventHandler(this.OnClearTopValveClick);
            // 
            // buttonClearInstrumentBottomValve
            // 
            this.buttonClearInstrumentBottomValve.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearInstrumentBottomValve.Location = new System.Drawing.Point(500, 75);
            this.buttonClearInstrumentBottomValve.Name = "buttonClearInstrumentBottomValve";
            this.buttonClearInstrumentBottomValve.Size = new System.Drawing.Size(140, 23);
            this.buttonClearInstrumentBottomValve.TabIndex = 1;
            this.buttonClearInstrumentBottomValve.Text = "Clear bottom valve*";
            this.buttonClearInstrumentBottomValve.UseVisualStyleBackColor = true;
            this.buttonClearInstrumentBottomValve.Click += new System.EventHandler(this.OnClearBottomValveClick);
            // 
            // buttonClearInstrumentTrapFires
            // 
            this.buttonClearInstrumentTrapFires.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearInstrumentTrapFires.Location = new System.Drawing.Point(500, 100);
            this.buttonClearInstrumentTrapFires.Name = "buttonClearInstrumentTrapFires";
            this.buttonClearInstrumentTrapFires.Size = new System.Drawing.Size(140, 23);
            this.buttonClearInstrumentTrapFires.TabIndex = 1;
            this.buttonClearInstrumentTrapFires.Text = "Clear trap fires*";
            this.buttonClearInstrumentTrapFires.UseVisualStyleBackColor = true;
            this.buttonClearInstrumentTrapFires.Click += new System.EventHandler(this.OnClearTrapFiresClick);
            // 
            // buttonResetLastMaintenance
            // 
            this.buttonResetLastMaintenance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonResetLastMaintenance.Location = new System.Drawing.Point(500, 125);
            this.buttonResetLastMaintenance.Name = "buttonResetLastMaintenance";
            this.buttonResetLastMaintenance.Size = new System.Drawing.Size(140, 23);
            this.buttonResetLastMaintenance.TabIndex = 1;
            this.buttonResetLastMaintenance.Text = "Reset maintenance count*";
            this.buttonResetLastMaintenance.UseVisualStyleBackColor = true;
            this.buttonResetLastMaintenance.Click += new System.EventHandler(this.OnResetMaintenanceCountClick);
            // 
            // labelInstrumentOperationalHoursLabel
            // 
            this.labelInstrumentOperationalHoursLabel.Location = new System.Drawing.Point(6, 25);
            this.labelInstrumentOperationalHoursLabel.Name = "labelInstrumentOperationalHoursLabel";
            this.labelInstrumentOperationalHoursLabel.Size = new System.Drawing.Size(300, 16);
            this.labelInstrumentOperationalHoursLabel.TabIndex = 0;
            this.labelInstrumentOperationalHoursLabel.Text = "Total operational hours:*";
            this.labelInstrumentOperationalHoursLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentOperationalHours
            // 
            this.labelInstrumentOperationalHours.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentOperationalHours.Location = new System.Drawing.Point(312, 25);
            this.labelInstrumentOperationalHours.Name = "labelInstrumentOperationalHours";
            this.labelInstrumentOperationalHours.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentOperationalHours.TabIndex = 0;
            this.labelInstrumentOperationalHours.Text = "0.0*";
            this.labelInstrumentOperationalHours.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentTopValveOpsLabel
            // 
            this.labelInstrumentTopValveOpsLabel.Location = new System.Drawing.Point(6, 50);
            this.labelInstrumentTopValveOpsLabel.Name = "labelInstrumentTopValveOpsLabel";
            this.labelInstrumentTopValveOpsLabel.Size = new System.Drawing.Size(300, 16);
            this.labelInstrumentTopValveOpsLabel.TabIndex = 0;
            this.labelInstrumentTopValveOpsLabel.Text = "Total number of Top pin movements:*";
            this.labelInstrumentTopValveOpsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentTopValveOps
            // 
            this.labelInstrumentTopValveOps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentTopValveOps.Location = new System.Drawing.Point(312, 50);
            this.labelInstrumentTopValveOps.Name = "labelInstrumentTopValveOps";
            this.labelInstrumentTopValveOps.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentTopValveOps.TabIndex = 0;
            this.labelInstrumentTopValveOps.Text = "0*";
            this.labelInstrumentTopValveOps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentBottomValveOpsLabel
            // 
            this.labelInstrumentBottomValveOpsLabel.Location = new System.Drawing.Point(6, 75);
            this.labelInstrumentBottomValveOpsLabel.Name = "labelInstrumentBottomValveOpsLabel";
            this.labelInstrumentBottomValveOpsLabel.Size = new System.Drawing.Size(300, 16);
            this.labelInstrumentBottomValveOpsLabel.TabIndex = 0;
            this.labelInstrumentBottomValveOpsLabel.Text = "Total number of Bottom pin movements:*";
            this.labelInstrumentBottomValveOpsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentBottomValveOps
            // 
            this.labelInstrumentBottomValveOps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentBottomValveOps.Location = new System.Drawing.Point(312, 75);
            this.labelInstrumentBottomValveOps.Name = "labelInstrumentBottomValveOps";
            this.labelInstrumentBottomValveOps.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentBottomValveOps.TabIndex = 0;
            this.labelInstrumentBottomValveOps.Text = "0*";
            this.labelInstrumentBottomValveOps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentTrapFiresLabel
            // 
            this.labelInstrumentTrapFiresLabel.Location = new System.Drawing.Point(6, 100);
            this.labelInstrumentTrapFiresLabel.Name = "labelInstrumentTrapFiresLabel";
            this.labelInstrumentTrapFiresLabel.Size = new System.Drawing.Size(300, 16);
            this.labelInstrumentTrapFiresLabel.TabIndex = 0;
            this.labelInstrumentTrapFiresLabel.Text = "Total number times the trap has fired:*";
            this.labelInstrumentTrapFiresLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentTrapFires
            // 
            this.labelInstrumentTrapFires.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentTrapFires.Location = new System.Drawing.Point(312, 100);
            this.labelInstrumentTrapFires.Name = "labelInstrumentTrapFires";
            this.labelInstrumentTrapFires.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentTrapFires.TabIndex = 0;
            this.labelInstrumentTrapFires.Text = "0*";
            this.labelInstrumentTrapFires.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLastMaintenanceLabel
            // 
            this.labelLastMaintenanceLabel.Location = new System.Drawing.Point(6, 125);
            this.labelLastMaintenanceLabel.Name = "labelLastMaintenanceLabel";
            this.labelLastMaintenanceLabel.Size = new System.Drawing.Size(300, 16);
            this.labelLastMaintenanceLabel.TabIndex = 0;
            this.labelLastMaintenanceLabel.Text = "Last maintained:*";
            this.labelLastMaintenanceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelLastMaintenance
            // 
            this.labelLastMaintenance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLastMaintenance.Location = new System.Drawing.Point(312, 125);
            this.labelLastMaintenance.Name = "labelLastMaintenance";
            this.labelLastMaintenance.Size = new System.Drawing.Size(381, 16);
            this.labelLastMaintenance.TabIndex = 0;
            this.labelLastMaintenance.Text = "0*";
            this.labelLastMaintenance.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxInstrumentId
            // 
            this.groupBoxInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentSoftwareRevLabel);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentFirmwareRevLabel);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentSoftwareRev);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentFirmwareRev);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentSerial1);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrumentSerial1Label);
            this.groupBoxInstrumentId.Controls.Add(this.comboBoxInstrumentSelect);
            this.groupBoxInstrumentId.Controls.Add(this.labelInstrument);
            this.groupBoxInstrumentId.Location = new System.Drawing.Point(8, 6);
            this.groupBoxInstrumentId.Name = "groupBoxInstrumentId";
            this.groupBoxInstrumentId.Size = new System.Drawing.Size(643, 151);
            this.groupBoxInstrumentId.TabIndex = 0;
            this.groupBoxInstrumentId.TabStop = false;
            this.groupBoxInstrumentId.Text = "Instrument ID*";
            // 
            // labelInstrumentSoftwareRevLabel
            // 
            this.labelInstrumentSoftwareRevLabel.Location = new System.Drawing.Point(6, 101);
            this.labelInstrumentSoftwareRevLabel.Name = "labelInstrumentSoftwareRevLabel";
            this.labelInstrumentSoftwareRevLabel.Size = new System.Drawing.Size(200, 16);
            this.labelInstrumentSoftwareRevLabel.TabIndex = 0;
            this.labelInstrumentSoftwareRevLabel.Text = "Software revision:*";
            this.labelInstrumentSoftwareRevLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentFirmwareRevLabel
            // 
            this.labelInstrumentFirmwareRevLabel.Location = new System.Drawing.Point(6, 74);
            this.labelInstrumentFirmwareRevLabel.Name = "labelInstrumentFirmwareRevLabel";
            this.labelInstrumentFirmwareRevLabel.Size = new System.Drawing.Size(200, 16);
            this.labelInstrumentFirmwareRevLabel.TabIndex = 0;
            this.labelInstrumentFirmwareRevLabel.Text = "Firmware revision:*";
            this.labelInstrumentFirmwareRevLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelInstrumentSoftwareRev
            // 
            this.labelInstrumentSoftwareRev.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentSoftwareRev.Location = new System.Drawing.Point(212, 101);
            this.labelInstrumentSoftwareRev.Name = "labelInstrumentSoftwareRev";
            this.labelInstrumentSoftwareRev.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentSoftwareRev.TabIndex = 0;
            this.labelInstrumentSoftwareRev.Text = "X.X.X*";
            this.labelInstrumentSoftwareRev.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentFirmwareRev
            // 
            this.labelInstrumentFirmwareRev.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentFirmwareRev.Location = new System.Drawing.Point(212, 74);
            this.labelInstrumentFirmwareRev.Name = "labelInstrumentFirmwareRev";
            this.labelInstrumentFirmwareRev.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentFirmwareRev.TabIndex = 0;
            this.labelInstrumentFirmwareRev.Text = "X.X.X*";
            this.labelInstrumentFirmwareRev.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentSerial1
            // 
            this.labelInstrumentSerial1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstrumentSerial1.Location = new System.Drawing.Point(212, 47);
            this.labelInstrumentSerial1.Name = "labelInstrumentSerial1";
            this.labelInstrumentSerial1.Size = new System.Drawing.Size(381, 16);
            this.labelInstrumentSerial1.TabIndex = 0;
            this.labelInstrumentSerial1.Text = "XXX-XXX-XXX*";
            this.labelInstrumentSerial1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelInstrumentSerial1Label
            // 
            this.labelInstrumentSerial1Label.Location = new System.Drawing.Point(6, 47);
            this.labelInstrumentSerial1Label.Name = "labelInstrumentSerial1Label";
            this.labelInstrumentSerial1Label.Size = new System.Drawing.Size(200, 16);
            this.labelInstrumentSerial1Label.TabIndex = 0;
            this.labelInstrumentSerial1Label.Text = "Control PCB serial number:*";
            this.labelInstrumentSerial1Label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelIOExpander
            // 
            this.groupBoxInstrumentLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelIOExpander.Location = new System.Drawing.Point(8, 247);
            this.labelIOExpander.Name = "labelIOExpander";
            this.labelIOExpander.Size = new System.Drawing.Size(643, 16);
            this.labelIOExpander.TabIndex = 0;
            this.labelIOExpander.Text = "";
            this.labelIOExpander.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxInstrumentSelect
            // 
            this.comboBoxInstrumentSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInstrumentSelect.FormattingEnabled = true;
            this.comboBoxInstrumentSelect.Location = new System.Drawing.Point(212, 19);
            this.comboBoxInstrumentSelect.Name = "comboBoxInstrumentSelect";
            this.comboBoxInstrumentSelect.Size = new System.Drawing.Size(144, 21);
            this.comboBoxInstrumentSelect.TabIndex = 1;
            this.comboBoxInstrumentSelect.SelectedIndexChanged += new System.EventHandler(this.OnSelectedInstrumentChanged);
            // 
            // labelInstrument
            // 
            this.labelInstrument.Location = new System.Drawing.Point(6, 20);
            this.labelInstrument.Name = "labelInstrument";
            this.labelInstrument.Size = new System.Drawing.Size(200, 16);
            this.labelInstrument.TabIndex = 0;
            this.labelInstrument.Text = "Instrument:*";
            this.labelInstrument.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelHydrogen
            // 
            this.panelHydrogen.Dock = DockStyle.Bottom;
            this.panelHydrogen.Location = new System.Drawing.Point(0, 400);
            this.panelHydrogen.Name = "panelHydrogen";
            this.panelHydrogen.Size = new System.Drawing.Size(800, 40);
            // 
            // panelBackground
            // 
            this.panelBackground.Dock = DockStyle.Fill;
            this.panelBackground.Location = new System.Drawing.Point(0, 0);
            this.panelBackground.Name = "panelBackground";
            this.panelBackground.Size = new System.Drawing.Size(800, 360);
            this.panelBackground.Controls.Add(this.panelHeatedZones);
            this.panelBackground.Controls.Add(this.axSchematicDisplay);
            // 
            // tabPageSchematic
            // 
            this.tabPageSchematic.Controls.Add(this.panelBackground);
            this.tabPageSchematic.Controls.Add(this.panelHydrogen);
            this.tabPageSchematic.Location = new System.Drawing.Point(4, 22);
            this.tabPageSchematic.Name = "tabPageSchematic";
            this.tabPageSchematic.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSchematic.Size = new System.Drawing.Size(659, 356);
            this.tabPageSchematic.TabIndex = 1;
            this.tabPageSchematic.Text = "Schematic*";
            this.tabPageSchematic.UseVisualStyleBackColor = true;
            // 
            // axSchematicDisplay
            // 
            this.axSchematicDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.axSchematicDisplay.Enabled = true;
            this.axSchematicDisplay.Location = new System.Drawing.Point(8, 8);
            this.axSchematicDisplay.Name = "axSchematicDisplay";
            this.axSchematicDisplay.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSchematicDisplay.OcxState")));
            this.axSchematicDisplay.Size = new System.Drawing.Size(490, 340);
            this.axSchematicDisplay.TabIndex = 0;
            this.axSchematicDisplay.ComponentClicked += new AxSCHEMATICDISPLAYLib._DSchematicDisplayEvents_ComponentClickedEventHandler(this.OnSchematicComponentClick);
            // 
            // panelHeatedZones
            // 
            this.panelHeatedZones.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Right)));
            this.panelHeatedZones.AutoScroll = true;
            this.panelHeatedZones.Location = new System.Drawing.Point(501, 8);
            this.panelHeatedZones.Name = "panelHeatedZones";
            this.panelHeatedZones.Size = new System.Drawing.Size(145, 340);
            this.panelHeatedZones.Dock = DockStyle.Right;
            // 
            // DiagnosticsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(667, 382);
            this.Controls.Add(this.tabDiagnostics);
            this.Font = new System.Drawing.Font("MS Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DiagnosticsForm";
            this.Text = "Diagnostics*";
            this.tabDiagnostics.ResumeLayout(false);
            this.tabPageSystemOverview.ResumeLayout(false);
            this.groupBoxInstrumentLog.ResumeLayout(false);
            this.groupBoxInstrumentId.ResumeLayout(false);
            this.tabPageSchematic.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axSchematicDisplay)).EndInit();
            this.ResumeLayout(false);
            this.Shown += new System.EventHandler(this.OnFormShown);
            this.Resize += new System.EventHandler(this.OnResize);
            this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
            // 
            // ProgressTimer
            // 
            this.axSchematicDisplay.Size = new System.Drawing.Size(490, 340);
            this.ProgressTimer = new System.Windows.Forms.Timer(this.components);
            this.ProgressTimer.Enabled = true;
            this.ProgressTimer.Interval = 5000;
            this.ProgressTimer.Tick += new EventHandler(ProgressTimer_Tick);
        }
    }
}
