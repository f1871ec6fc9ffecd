namespace Mivotor.ECD3000RS.Config
{
	partial class SetCellProperties
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetCellProperties));
			this.bu_Help = new System.Windows.Forms.Button();
			this.bu_OK = new System.Windows.Forms.Button();
			this.panelChipData = new System.Windows.Forms.Panel();
			this.txtCellSerialNum = new System.Windows.Forms.TextBox();
			this.btnSetSimulator = new System.Windows.Forms.Button();
			this.btnTestRS = new System.Windows.Forms.Button();
			this.btn6150RS = new System.Windows.Forms.Button();
			this.txtCellType = new System.Windows.Forms.TextBox();
			this.lblCellType = new System.Windows.Forms.Label();
			this.btn6125RS = new System.Windows.Forms.Button();
			this.btnSetAmperometric = new System.Windows.Forms.Button();
			this.btn6030RS = new System.Windows.Forms.Button();
			this.btnSetCoulometric = new System.Windows.Forms.Button();
			this.btn6041RS = new System.Windows.Forms.Button();
			this.btnSetArray = new System.Windows.Forms.Button();
			this.btn6310RS = new System.Windows.Forms.Button();
			this.btn6011RS = new System.Windows.Forms.Button();
			this.txtCellProductNum = new System.Windows.Forms.TextBox();
			this.lblCellProductNum = new System.Windows.Forms.Label();
			this.btn6014RS = new System.Windows.Forms.Button();
			this.btn6021RS = new System.Windows.Forms.Button();
			this.btn6020RS = new System.Windows.Forms.Button();
			this.btnUpdateChipData = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lblCellOperatingTime = new System.Windows.Forms.Label();
			this.btnResetOpTimeChgCntMaxCur = new System.Windows.Forms.Button();
			this.lblCellOperatingTimeHrs = new System.Windows.Forms.Label();
			this.txtCellOperatingTime = new System.Windows.Forms.TextBox();
			this.lblCellChangeCount = new System.Windows.Forms.Label();
			this.txtCellChangeCount = new System.Windows.Forms.TextBox();
			this.lblCellMaxCurrent = new System.Windows.Forms.Label();
			this.txtCellMaxCurrent = new System.Windows.Forms.TextBox();
			this.cboCellOperatingMode = new System.Windows.Forms.ComboBox();
			this.cboCellWorkingElectrodeMatl = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.lblCellOperatingMode = new System.Windows.Forms.Label();
			this.lblWorkingElectrodeMatl = new System.Windows.Forms.Label();
			this.btnSet4Electrodes = new System.Windows.Forms.Button();
			this.btnSet2Electrodes = new System.Windows.Forms.Button();
			this.btnSet1Electrode = new System.Windows.Forms.Button();
			this.lblCellNumElectrodes = new System.Windows.Forms.Label();
			this.txtNumElectrodes = new System.Windows.Forms.TextBox();
			this.lblCellDescription = new System.Windows.Forms.Label();
			this.txtCellModelNum = new System.Windows.Forms.TextBox();
			this.lblCellModelNum = new System.Windows.Forms.Label();
			this.cboCellDescription = new System.Windows.Forms.ComboBox();
			this.chkManufMode = new System.Windows.Forms.CheckBox();
			this.txtChan4UsageTimeSec = new System.Windows.Forms.TextBox();
			this.btnResetIntegration = new System.Windows.Forms.Button();
			this.btnSetThisCell = new System.Windows.Forms.Button();
			this.lblChan1 = new System.Windows.Forms.Label();
			this.radioCell4 = new System.Windows.Forms.RadioButton();
			this.radioCell3 = new System.Windows.Forms.RadioButton();
			this.btnGetTodaysDate = new System.Windows.Forms.Button();
			this.radioCell2 = new System.Windows.Forms.RadioButton();
			this.radioCell1 = new System.Windows.Forms.RadioButton();
			this.btnResetUsageTime = new System.Windows.Forms.Button();
			this.lblCellManufactureDate = new System.Windows.Forms.Label();
			this.lblChan2 = new System.Windows.Forms.Label();
			this.lblCellSerialNum = new System.Windows.Forms.Label();
			this.lblChanIntegration = new System.Windows.Forms.Label();
			this.dateCellManufactureDate = new System.Windows.Forms.DateTimePicker();
			this.lblChan3 = new System.Windows.Forms.Label();
			this.lblChanUsageTime = new System.Windows.Forms.Label();
			this.lblChan4 = new System.Windows.Forms.Label();
			this.txtChan4Integration = new System.Windows.Forms.TextBox();
			this.txtChan1UsageTimeSec = new System.Windows.Forms.TextBox();
			this.txtChan3Integration = new System.Windows.Forms.TextBox();
			this.txtChan2UsageTimeSec = new System.Windows.Forms.TextBox();
			this.txtChan2Integration = new System.Windows.Forms.TextBox();
			this.txtChan3UsageTimeSec = new System.Windows.Forms.TextBox();
			this.txtChan1Integration = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panelChipData.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// bu_Help
			// 
			resources.ApplyResources(this.bu_Help, "bu_Help");
			this.bu_Help.Name = "bu_Help";
			this.bu_Help.Click += new System.EventHandler(this.bu_Help_Click);
			// 
			// bu_OK
			// 
			resources.ApplyResources(this.bu_OK, "bu_OK");
			this.bu_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bu_OK.Name = "bu_OK";
			this.bu_OK.Click += new System.EventHandler(this.bu_OK_Click);
			// 
			// panelChipData
			// 
			this.panelChipData.BackColor = System.Drawing.Color.Transparent;
			this.panelChipData.Controls.Add(this.txtCellSerialNum);
			this.panelChipData.Controls.Add(this.btnSetSimulator);
			this.panelChipData.Controls.Add(this.btnTestRS);
			this.panelChipData.Controls.Add(this.btn6150RS);
			this.panelChipData.Controls.Add(this.txtCellType);
			this.panelChipData.Controls.Add(this.lblCellType);
			this.panelChipData.Controls.Add(this.btn6125RS);
			this.panelChipData.Controls.Add(this.btnSetAmperometric);
			this.panelChipData.Controls.Add(this.btn6030RS);
			this.panelChipData.Controls.Add(this.btnSetCoulometric);
			this.panelChipData.Controls.Add(this.btn6041RS);
			this.panelChipData.Controls.Add(this.btnSetArray);
			this.panelChipData.Controls.Add(this.btn6310RS);
			this.panelChipData.Controls.Add(this.btn6011RS);
			this.panelChipData.Controls.Add(this.txtCellProductNum);
			this.panelChipData.Controls.Add(this.lblCellProductNum);
			this.panelChipData.Controls.Add(this.btn6014RS);
			this.panelChipData.Controls.Add(this.btn6021RS);
			this.panelChipData.Controls.Add(this.btn6020RS);
			this.panelChipData.Controls.Add(this.btnUpdateChipData);
			this.panelChipData.Controls.Add(this.panel3);
			this.panelChipData.Controls.Add(this.cboCellOperatingMode);
			this.panelChipData.Controls.Add(this.cboCellWorkingElectrodeMatl);
			this.panelChipData.Controls.Add(this.label8);
			this.panelChipData.Controls.Add(this.lblCellOperatingMode);
			this.panelChipData.Controls.Add(this.lblWorkingElectrodeMatl);
			this.panelChipData.Controls.Add(this.btnSet4Electrodes);
			this.panelChipData.Controls.Add(this.btnSet2Electrodes);
			this.panelChipData.Controls.Add(this.btnSet1Electrode);
			this.panelChipData.Controls.Add(this.lblCellNumElectrodes);
			this.panelChipData.Controls.Add(this.txtNumElectrodes);
			this.panelChipData.Controls.Add(this.lblCellDescription);
			this.panelChipData.Controls.Add(this.txtCellModelNum);
			this.panelChipData.Controls.Add(this.lblCellModelNum);
			this.panelChipData.Controls.Add(this.cboCellDescription);
			this.panelChipData.Controls.Add(this.chkManufMode);
			this.panelChipData.Controls.Add(this.txtChan4UsageTimeSec);
			this.panelChipData.Controls.Add(this.btnResetIntegration);
			this.panelChipData.Controls.Add(this.btnSetThisCell);
			this.panelChipData.Controls.Add(this.lblChan1);
			this.panelChipData.Controls.Add(this.radioCell4);
			this.panelChipData.Controls.Add(this.radioCell3);
			this.panelChipData.Controls.Add(this.btnGetTodaysDate);
			this.panelChipData.Controls.Add(this.radioCell2);
			this.panelChipData.Controls.Add(this.radioCell1);
			this.panelChipData.Controls.Add(this.btnResetUsageTime);
			this.panelChipData.Controls.Add(this.lblCellManufactureDate);
			this.panelChipData.Controls.Add(this.lblChan2);
			this.panelChipData.Controls.Add(this.lblCellSerialNum);
			this.panelChipData.Controls.Add(this.lblChanIntegration);
			this.panelChipData.Controls.Add(this.dateCellManufactureDate);
			this.panelChipData.Controls.Add(this.lblChan3);
			this.panelChipData.Controls.Add(this.lblChanUsageTime);
			this.panelChipData.Controls.Add(this.lblChan4);
			this.panelChipData.Controls.Add(this.txtChan4Integration);
			this.panelChipData.Controls.Add(this.txtChan1UsageTimeSec);
			this.panelChipData.Controls.Add(this.txtChan3Integration);
			this.panelChipData.Controls.Add(this.txtChan2UsageTimeSec);
			this.panelChipData.Controls.Add(this.txtChan2Integration);
			this.panelChipData.Controls.Add(this.txtChan3UsageTimeSec);
			this.panelChipData.Controls.Add(this.txtChan1Integration);
			resources.ApplyResources(this.panelChipData, "panelChipData");
			this.panelChipData.Name = "panelChipData";
			// 
			// txtCellSerialNum
			// 
			resources.ApplyResources(this.txtCellSerialNum, "txtCellSerialNum");
			this.txtCellSerialNum.Name = "txtCellSerialNum";
			// 
			// btnSetSimulator
			// 
			resources.ApplyResources(this.btnSetSimulator, "btnSetSimulator");
			this.btnSetSimulator.Name = "btnSetSimulator";
			this.btnSetSimulator.UseVisualStyleBackColor = true;
			this.btnSetSimulator.Click += new System.EventHandler(this.btnSetSimulator_Click);
			// 
			// btnTestRS
			// 
			resources.ApplyResources(this.btnTestRS, "btnTestRS");
			this.btnTestRS.Name = "btnTestRS";
			this.btnTestRS.UseVisualStyleBackColor = true;
			this.btnTestRS.Click += new System.EventHandler(this.btnTestRS_Click);
			// 
			// btn6150RS
			// 
			resources.ApplyResources(this.btn6150RS, "btn6150RS");
			this.btn6150RS.Name = "btn6150RS";
			this.btn6150RS.UseVisualStyleBackColor = true;
			this.btn6150RS.Click += new System.EventHandler(this.btn6150RS_Click);
			// 
			// txtCellType
			// 
			resources.ApplyResources(this.txtCellType, "txtCellType");
			this.txtCellType.Name = "txtCellType";
			// 
			// lblCellType
			// 
			resources.ApplyResources(this.lblCellType, "lblCellType");
			this.lblCellType.Name = "lblCellType";
			// 
			// btn6125RS
			// 
			resources.ApplyResources(this.btn6125RS, "btn6125RS");
			this.btn6125RS.Name = "btn6125RS";
			this.btn6125RS.UseVisualStyleBackColor = true;
			this.btn6125RS.Click += new System.EventHandler(this.btn6125RS_Click);
			// 
			// btnSetAmperometric
			// 
			resources.ApplyResources(this.btnSetAmperometric, "btnSetAmperometric");
			this.btnSetAmperometric.Name = "btnSetAmperometric";
			this.btnSetAmperometric.UseVisualStyleBackColor = true;
			this.btnSetAmperometric.Click += new System.EventHandler(this.btnSetAmperometric_Click);
			// 
			// btn6030RS
			// 
			resources.ApplyResources(this.btn6030RS, "btn6030RS");
			this.btn6030RS.Name = "btn6030RS";
			this.btn6030RS.UseVisualStyleBackColor = true;
			this.btn6030RS.Click += new System.EventHandler(this.btn6030RS_Click);
			// 
			// btnSetCoulometric
			// 
			resources.ApplyResources(this.btnSetCoulometric, "btnSetCoulometric");
			this.btnSetCoulometric.Name = "btnSetCoulometric";
			this.btnSetCoulometric.UseVisualStyleBackColor = true;
			this.btnSetCoulometric.Click += new System.EventHandler(this.btnSetCoulometric_Click);
			// 
			// btn6041RS
			// 
			resources.ApplyResources(this.btn6041RS, "btn6041RS");
			this.btn6041RS.Name = "btn6041RS";
			this.btn6041RS.UseVisualStyleBackColor = true;
			this.btn6041RS.Click += new System.EventHandler(this.btn6041RS_Click);
			// 
			// btnSetArray
			// 
			resources.ApplyResources(this.btnSetArray, "btnSetArray");
			this.btnSetArray.Name = "btnSetArray";
			this.btnSetArray.UseVisualStyleBackColor = true;
			this.btnSetArray.Click += new System.EventHandler(this.btnSetArray_Click);
			// 
			// btn6310RS
			// 
			resources.ApplyResources(this.btn6310RS, "btn6310RS");
			this.btn6310RS.Name = "btn6310RS";
			this.btn6310RS.UseVisualStyleBackColor = true;
			this.btn6310RS.Click += new System.EventHandler(this.btn6310RS_Click);
			// 
			// btn6011RS
			// 
			resources.ApplyResources(this.btn6011RS, "btn6011RS");
			this.btn6011RS.Name = "btn6011RS";
			this.btn6011RS.UseVisualStyleBackColor = true;
			this.btn6011RS.Click += new System.EventHandler(this.btn6011RS_Click);
			// 
			// txtCellProductNum
			// 
			resources.ApplyResources(this.txtCellProductNum, "txtCellProductNum");
			this.txtCellProductNum.Name = "txtCellProductNum";
			// 
			// lblCellProductNum
			// 
			resources.ApplyResources(this.lblCellProductNum, "lblCellProductNum");
			this.lblCellProductNum.Name = "lblCellProductNum";
			// 
			// btn6014RS
			// 
			resources.ApplyResources(this.btn6014RS, "btn6014RS");
			this.btn6014RS.Name = "btn6014RS";
			this.btn6014RS.UseVisualStyleBackColor = true;
			this.btn6014RS.Click += new System.EventHandler(this.btn6014RS_Click);
			// 
			// btn6021RS
			// 
			resources.ApplyResources(this.btn6021RS, "btn6021RS");
			this.btn6021RS.Name = "btn6021RS";
			this.btn6021RS.UseVisualStyleBackColor = true;
			this.btn6021RS.Click += new System.EventHandler(this.btn6021RS_Click);
			// 
			// btn6020RS
			// 
			resources.ApplyResources(this.btn6020RS, "btn6020RS");
			this.btn6020RS.Name = "btn6020RS";
			this.btn6020RS.UseVisualStyleBackColor = true;
			this.btn6020RS.Click += new System.EventHandler(this.btn6020RS_Click);
			// 
			// btnUpdateChipData
			// 
			resources.ApplyResources(this.btnUpdateChipData, "btnUpdateChipData");
			this.btnUpdateChipData.Name = "btnUpdateChipData";
			this.btnUpdateChipData.UseVisualStyleBackColor = true;
			this.btnUpdateChipData.Click += new System.EventHandler(this.btnUpdateChipData_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lblCellOperatingTime);
			this.panel3.Controls.Add(this.btnResetOpTimeChgCntMaxCur);
			this.panel3.Controls.Add(this.lblCellOperatingTimeHrs);
			this.panel3.Controls.Add(this.txtCellOperatingTime);
			this.panel3.Controls.Add(this.lblCellChangeCount);
			this.panel3.Controls.Add(this.txtCellChangeCount);
			this.panel3.Controls.Add(this.lblCellMaxCurrent);
			this.panel3.Controls.Add(this.txtCellMaxCurrent);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// lblCellOperatingTime
			// 
			resources.ApplyResources(this.lblCellOperatingTime, "lblCellOperatingTime");
			this.lblCellOperatingTime.Name = "lblCellOperatingTime";
			// 
			// btnResetOpTimeChgCntMaxCur
			// 
			resources.ApplyResources(this.btnResetOpTimeChgCntMaxCur, "btnResetOpTimeChgCntMaxCur");
			this.btnResetOpTimeChgCntMaxCur.Name = "btnResetOpTimeChgCntMaxCur";
			this.btnResetOpTimeChgCntMaxCur.UseVisualStyleBackColor = true;
			this.btnResetOpTimeChgCntMaxCur.Click += new System.EventHandler(this.btnResetOpTimeChgCntMaxCur_Click);
			// 
			// lblCellOperatingTimeHrs
			// 
			resources.ApplyResources(this.lblCellOperatingTimeHrs, "lblCellOperatingTimeHrs");
			this.lblCellOperatingTimeHrs.Name = "lblCellOperatingTimeHrs";
			// 
			// txtCellOperatingTime
			// 
			resources.ApplyResources(this.txtCellOperatingTime, "txtCellOperatingTime");
			this.txtCellOperatingTime.Name = "txtCellOperatingTime";
			this.txtCellOperatingTime.TextChanged += new System.EventHandler(this.txtCellOperatingTime_TextChanged);
			// 
			// lblCellChangeCount
			// 
			resources.ApplyResources(this.lblCellChangeCount, "lblCellChangeCount");
			this.lblCellChangeCount.Name = "lblCellChangeCount";
			// 
			// txtCellChangeCount
			// 
			resources.ApplyResources(this.txtCellChangeCount, "txtCellChangeCount");
			this.txtCellChangeCount.Name = "txtCellChangeCount";
			// 
			// lblCellMaxCurrent
			// 
			resources.ApplyResources(this.lblCellMaxCurrent, "lblCellMaxCurrent");
			this.lblCellMaxCurrent.Name = "lblCellMaxCurrent";
			// 
			// txtCellMaxCurrent
			// 
			resources.ApplyResources(this.txtCellMaxCurrent, "txtCellMaxCurrent");
			this.txtCellMaxCurrent.Name = "txtCellMaxCurrent";
			// 
			// cboCellOperatingMode
			// 
			this.cboCellOperatingMode.FormattingEnabled = true;
			resources.ApplyResources(this.cboCellOperatingMode, "cboCellOperatingMode");
			this.cboCellOperatingMode.Name = "cboCellOperatingMode";
			// 
			// cboCellWorkingElectrodeMatl
			// 
			this.cboCellWorkingElectrodeMatl.FormattingEnabled = true;
			resources.ApplyResources(this.cboCellWorkingElectrodeMatl, "cboCellWorkingElectrodeMatl");
			this.cboCellWorkingElectrodeMatl.Name = "cboCellWorkingElectrodeMatl";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// lblCellOperatingMode
			// 
			resources.ApplyResources(this.lblCellOperatingMode, "lblCellOperatingMode");
			this.lblCellOperatingMode.Name = "lblCellOperatingMode";
			// 
			// lblWorkingElectrodeMatl
			// 
			resources.ApplyResources(this.lblWorkingElectrodeMatl, "lblWorkingElectrodeMatl");
			this.lblWorkingElectrodeMatl.Name = "lblWorkingElectrodeMatl";
			// 
			// btnSet4Electrodes
			// 
			resources.ApplyResources(this.btnSet4Electrodes, "btnSet4Electrodes");
			this.btnSet4Electrodes.Name = "btnSet4Electrodes";
			this.btnSet4Electrodes.UseVisualStyleBackColor = true;
			this.btnSet4Electrodes.Click += new System.EventHandler(this.btnSet4Electrodes_Click);
			// 
			// btnSet2Electrodes
			// 
			resources.ApplyResources(this.btnSet2Electrodes, "btnSet2Electrodes");
			this.btnSet2Electrodes.Name = "btnSet2Electrodes";
			this.btnSet2Electrodes.UseVisualStyleBackColor = true;
			this.btnSet2Electrodes.Click += new System.EventHandler(this.btnSet2Electrodes_Click);
			// 
			// btnSet1Electrode
			// 
			resources.ApplyResources(this.btnSet1Electrode, "btnSet1Electrode");
			this.btnSet1Electrode.Name = "btnSet1Electrode";
			this.btnSet1Electrode.UseVisualStyleBackColor = true;
			this.btnSet1Electrode.Click += new System.EventHandler(this.btnSet1Electrode_Click);
			// 
			// lblCellNumElectrodes
			// 
			resources.ApplyResources(this.lblCellNumElectrodes, "lblCellNumElectrodes");
			this.lblCellNumElectrodes.Name = "lblCellNumElectrodes";
			// 
			// txtNumElectrodes
			// 
			resources.ApplyResources(this.txtNumElectrodes, "txtNumElectrodes");
			this.txtNumElectrodes.Name = "txtNumElectrodes";
			// 
			// lblCellDescription
			// 
			resources.ApplyResources(this.lblCellDescription, "lblCellDescription");
			this.lblCellDescription.Name = "lblCellDescription";
			// 
			// txtCellModelNum
			// 
			resources.ApplyResources(this.txtCellModelNum, "txtCellModelNum");
			this.txtCellModelNum.Name = "txtCellModelNum";
			// 
			// lblCellModelNum
			// 
			resources.ApplyResources(this.lblCellModelNum, "lblCellModelNum");
			this.lblCellModelNum.Name = "lblCellModelNum";
			// 
			// cboCellDescription
			// 
			this.cboCellDescription.FormattingEnabled = true;
			resources.ApplyResources(this.cboCellDescription, "cboCellDescription");
			this.cboCellDescription.Name = "cboCellDescription";
			// 
			// chkManufMode
			// 
			resources.ApplyResources(this.chkManufMode, "chkManufMode");
			this.chkManufMode.Name = "chkManufMode";
			this.chkManufMode.UseVisualStyleBackColor = true;
			this.chkManufMode.CheckedChanged += new System.EventHandler(this.chkManufMode_CheckedChanged);
			// 
			// txtChan4UsageTimeSec
			// 
			resources.ApplyResources(this.txtChan4UsageTimeSec, "txtChan4UsageTimeSec");
			this.txtChan4UsageTimeSec.Name = "txtChan4UsageTimeSec";
			// 
			// btnResetIntegration
			// 
			resources.ApplyResources(this.btnResetIntegration, "btnResetIntegration");
			this.btnResetIntegration.Name = "btnResetIntegration";
			this.btnResetIntegration.UseVisualStyleBackColor = true;
			this.btnResetIntegration.Click += new System.EventHandler(this.btnResetIntegration_Click);
			// 
			// btnSetThisCell
			// 
			this.btnSetThisCell.ForeColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.btnSetThisCell, "btnSetThisCell");
			this.btnSetThisCell.Name = "btnSetThisCell";
			this.btnSetThisCell.UseVisualStyleBackColor = true;
			this.btnSetThisCell.Click += new System.EventHandler(this.btnSetThisCell_Click);
			// 
			// lblChan1
			// 
			resources.ApplyResources(this.lblChan1, "lblChan1");
			this.lblChan1.Name = "lblChan1";
			// 
			// radioCell4
			// 
			resources.ApplyResources(this.radioCell4, "radioCell4");
			this.radioCell4.Name = "radioCell4";
			this.radioCell4.TabStop = true;
			this.radioCell4.UseVisualStyleBackColor = true;
			this.radioCell4.CheckedChanged += new System.EventHandler(this.radioCell4_CheckedChanged);
			// 
			// radioCell3
			// 
			resources.ApplyResources(this.radioCell3, "radioCell3");
			this.radioCell3.Name = "radioCell3";
			this.radioCell3.TabStop = true;
			this.radioCell3.UseVisualStyleBackColor = true;
			this.radioCell3.CheckedChanged += new System.EventHandler(this.radioCell3_CheckedChanged);
			// 
			// btnGetTodaysDate
			// 
			resources.ApplyResources(this.btnGetTodaysDate, "btnGetTodaysDate");
			this.btnGetTodaysDate.Name = "btnGetTodaysDate";
			this.btnGetTodaysDate.UseVisualStyleBackColor = true;
			this.btnGetTodaysDate.Click += new System.EventHandler(this.btnGetTodaysDate_Click);
			// 
			// radioCell2
			// 
			resources.ApplyResources(this.radioCell2, "radioCell2");
			this.radioCell2.Name = "radioCell2";
			this.radioCell2.TabStop = true;
			this.radioCell2.UseVisualStyleBackColor = true;
			this.radioCell2.CheckedChanged += new System.EventHandler(this.radioCell2_CheckedChanged);
			// 
			// radioCell1
			// 
			resources.ApplyResources(this.radioCell1, "radioCell1");
			this.radioCell1.Name = "radioCell1";
			this.radioCell1.UseVisualStyleBackColor = true;
			this.radioCell1.CheckedChanged += new System.EventHandler(this.radioCell1_CheckedChanged);
			// 
			// btnResetUsageTime
			// 
			resources.ApplyResources(this.btnResetUsageTime, "btnResetUsageTime");
			this.btnResetUsageTime.Name = "btnResetUsageTime";
			this.btnResetUsageTime.UseVisualStyleBackColor = true;
			this.btnResetUsageTime.Click += new System.EventHandler(this.btnResetUsageTime_Click);
			// 
			// lblCellManufactureDate
			// 
			resources.ApplyResources(this.lblCellManufactureDate, "lblCellManufactureDate");
			this.lblCellManufactureDate.Name = "lblCellManufactureDate";
			// 
			// lblChan2
			// 
			resources.ApplyResources(this.lblChan2, "lblChan2");
			this.lblChan2.Name = "lblChan2";
			// 
			// lblCellSerialNum
			// 
			resources.ApplyResources(this.lblCellSerialNum, "lblCellSerialNum");
			this.lblCellSerialNum.Name = "lblCellSerialNum";
			// 
			// lblChanIntegration
			// 
			resources.ApplyResources(this.lblChanIntegration, "lblChanIntegration");
			this.lblChanIntegration.Name = "lblChanIntegration";
			// 
			// dateCellManufactureDate
			// 
			resources.ApplyResources(this.dateCellManufactureDate, "dateCellManufactureDate");
			this.dateCellManufactureDate.Name = "dateCellManufactureDate";
			// 
			// lblChan3
			// 
			resources.ApplyResources(this.lblChan3, "lblChan3");
			this.lblChan3.Name = "lblChan3";
			// 
			// lblChanUsageTime
			// 
			resources.ApplyResources(this.lblChanUsageTime, "lblChanUsageTime");
			this.lblChanUsageTime.Name = "lblChanUsageTime";
			// 
			// lblChan4
			// 
			resources.ApplyResources(this.lblChan4, "lblChan4");
			this.lblChan4.Name = "lblChan4";
			// 
			// txtChan4Integration
			// 
			resources.ApplyResources(this.txtChan4Integration, "txtChan4Integration");
			this.txtChan4Integration.Name = "txtChan4Integration";
			// 
			// txtChan1UsageTimeSec
			// 
			resources.ApplyResources(this.txtChan1UsageTimeSec, "txtChan1UsageTimeSec");
			this.txtChan1UsageTimeSec.Name = "txtChan1UsageTimeSec";
			// 
			// txtChan3Integration
			// 
			resources.ApplyResources(this.txtChan3Integration, "txtChan3Integration");
			this.txtChan3Integration.Name = "txtChan3Integration";
			// 
			// txtChan2UsageTimeSec
			// 
			resources.ApplyResources(this.txtChan2UsageTimeSec, "txtChan2UsageTimeSec");
			this.txtChan2UsageTimeSec.Name = "txtChan2UsageTimeSec";
			// 
			// txtChan2Integration
			// 
			resources.ApplyResources(this.txtChan2Integration, "txtChan2Integration");
			this.txtChan2Integration.Name = "txtChan2Integration";
			// 
			// txtChan3UsageTimeSec
			// 
			resources.ApplyResources(this.txtChan3UsageTimeSec, "txtChan3UsageTimeSec");
			this.txtChan3UsageTimeSec.Name = "txtChan3UsageTimeSec";
			// 
			// txtChan1Integration
			// 
			resources.ApplyResources(this.txtChan1Integration, "txtChan1Integration");
			this.txtChan1Integration.Name = "txtChan1Integration";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// SetCellProperties
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.panelChipData);
			this.Controls.Add(this.bu_Help);
			this.Controls.Add(this.bu_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SetCellProperties";
			this.panelChipData.ResumeLayout(false);
			this.panelChipData.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button bu_Help;
		private System.Windows.Forms.Button bu_OK;
		private System.Windows.Forms.Panel panelChipData;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label lblCellOperatingTime;
		private System.Windows.Forms.Button btnResetOpTimeChgCntMaxCur;
		private System.Windows.Forms.Label lblCellOperatingTimeHrs;
		private System.Windows.Forms.TextBox txtCellOperatingTime;
		private System.Windows.Forms.Label lblCellChangeCount;
		private System.Windows.Forms.TextBox txtCellChangeCount;
		private System.Windows.Forms.Label lblCellMaxCurrent;
		private System.Windows.Forms.TextBox txtCellMaxCurrent;
		private System.Windows.Forms.ComboBox cboCellOperatingMode;
		private System.Windows.Forms.ComboBox cboCellWorkingElectrodeMatl;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label lblCellOperatingMode;
		private System.Windows.Forms.Label lblWorkingElectrodeMatl;
		private System.Windows.Forms.Button btnSet4Electrodes;
		private System.Windows.Forms.Button btnSet2Electrodes;
		private System.Windows.Forms.Button btnSet1Electrode;
		private System.Windows.Forms.Label lblCellNumElectrodes;
		private System.Windows.Forms.TextBox txtNumElectrodes;
		private System.Windows.Forms.Label lblCellDescription;
		private System.Windows.Forms.TextBox txtCellModelNum;
		private System.Windows.Forms.Label lblCellModelNum;
		private System.Windows.Forms.ComboBox cboCellDescription;
		private System.Windows.Forms.TextBox txtCellProductNum;
		private System.Windows.Forms.Label lblCellProductNum;
		private System.Windows.Forms.Button btnSetArray;
		private System.Windows.Forms.CheckBox chkManufMode;
		private System.Windows.Forms.Button btnSetCoulometric;
		private System.Windows.Forms.Button btnSetAmperometric;
		private System.Windows.Forms.TextBox txtChan4UsageTimeSec;
		private System.Windows.Forms.Button btnResetIntegration;
		private System.Windows.Forms.Button btnSetThisCell;
		private System.Windows.Forms.Label lblChan1;
		private System.Windows.Forms.RadioButton radioCell4;
		private System.Windows.Forms.Label lblCellType;
		private System.Windows.Forms.RadioButton radioCell3;
		private System.Windows.Forms.Button btnGetTodaysDate;
		private System.Windows.Forms.RadioButton radioCell2;
		private System.Windows.Forms.RadioButton radioCell1;
		private System.Windows.Forms.TextBox txtCellType;
		private System.Windows.Forms.Button btnResetUsageTime;
		private System.Windows.Forms.Label lblCellManufactureDate;
		private System.Windows.Forms.Label lblChan2;
		private System.Windows.Forms.Label lblCellSerialNum;
		private System.Windows.Forms.Label lblChanIntegration;
		private System.Windows.Forms.DateTimePicker dateCellManufactureDate;
		private System.Windows.Forms.Label lblChan3;
		private System.Windows.Forms.Label lblChanUsageTime;
		private System.Windows.Forms.Label lblChan4;
		private System.Windows.Forms.TextBox txtChan4Integration;
		private System.Windows.Forms.TextBox txtChan1UsageTimeSec;
		private System.Windows.Forms.TextBox txtChan3Integration;
		private System.Windows.Forms.TextBox txtChan2UsageTimeSec;
		private System.Windows.Forms.TextBox txtChan2Integration;
		private System.Windows.Forms.TextBox txtChan3UsageTimeSec;
		private System.Windows.Forms.TextBox txtChan1Integration;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button btnUpdateChipData;
		private System.Windows.Forms.Button btnTestRS;
		private System.Windows.Forms.Button btn6150RS;
		private System.Windows.Forms.Button btn6125RS;
		private System.Windows.Forms.Button btn6030RS;
		private System.Windows.Forms.Button btn6041RS;
		private System.Windows.Forms.Button btn6310RS;
		private System.Windows.Forms.Button btn6011RS;
		private System.Windows.Forms.Button btn6014RS;
		private System.Windows.Forms.Button btn6021RS;
		private System.Windows.Forms.Button btn6020RS;
		private System.Windows.Forms.Button btnSetSimulator;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtCellSerialNum;
	}
}
