/*
 * Reads and writes a record of cell data for each of four slots, sending SYSTEM:CHIPID commands
 * through an IConfigSendReceive channel wrapped as "EcdCmd$port$command". Checking a slot's radio
 * button clears the fields, sends a read command for that slot and splits the comma-separated
 * reply into the text boxes and combo boxes. The write button, and each model preset button after
 * filling in preset values, validates every field and sends a write command. It then reads the
 * slot back and compares the reply against the values just sent. The manufacturing-mode checkbox
 * switches most editors and reset buttons between hidden and read-only, and visible and editable.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Xml.XPath;
using System.Drawing.Printing;
using System.Globalization;

using Mivotor.Torrerix.DDK;
using Mivotor.ECD3000RS.Shared;


namespace Mivotor.ECD3000RS.Config
{
	/*
	* Serial number: The serial number is used as the electrode identifier.  It should be unique to the 
	* cell/electrode and readily visible from the display of the documentation associated with the item.
	* Product number: The product number (load part.Ident or Artikel nummer) is used to determine the 
	* Mivotor product version of the item.
	* Cell type: Cell types are coulumetric, array and amperometric.It (the electrode) can be an 
	* independent material itme or part of a module.  The array module is an example of the later.
    * Module ("Model"): A model may contain several components.
    * Description: This would tell the user that the electrode might be part of a lager module (e.g. gas flow 
	* cell).
    * Electrode Count: In some cases, the cell might have 1,2 or 4 electrodes
	* Chip location: Slot 1,2,3 or 4 are native to the 4 channel differential instrument.  A slot level resource 
	* manager should be used to correlated the chip data with the correct pstat channel.
	* Total of 4 pstats channels: Pstat1, Pstat2, Pstat3, Pstat4
	*/
	public partial class SetCellProperties : Form
	{
		/// <summary>
		/// Null when the parameterless constructor is used alone; bu_Help_Click then does nothing.
		/// </summary>
		private readonly HelpManager m_helpManager;
		/// <summary>
		/// Carries every read and write command; it must be set before radioCell1 is checked in the
		/// constructor, because that check already triggers a read.
		/// </summary>
		private readonly IConfigSendReceive m_sendReceive;
       
		/// <summary>
		/// Commands are only sent in SetChipData and UpdateCellChipData when this is between 0 and
		/// 9 inclusive; any other value skips the exchange there.
		/// </summary>
		private readonly int m_usbPort;
        /// <summary>
        /// Starts false, so the form opens with the editors hidden; only
        /// chkManufMode_CheckedChanged changes it.
        /// </summary>
        private bool m_manufMode;

        /// <summary>
        /// Sized for the four slots; the constructor copies at most four entries into it.
        /// </summary>
        private readonly ECD3000RS_IdChip[] m_chipData = new ECD3000RS_IdChip[4];
		/// <summary>
		/// Bit mask of present channels; PstatExists tests bits 0, 2, 4 and 6 for the four slot
		/// buttons.
		/// </summary>
		private readonly UInt32 m_pstatBits;

		/// <summary>
		/// Builds the controls and fills the three combo boxes from a fresh ECD3000RS_IdChip. Items
		/// are added in array order, so a combo index equals the array index, which is the numeric
		/// code that ExtractChipData reads and SetCurrentPropertiesIntoCellChip writes.
		/// </summary>
		public SetCellProperties()
		{
			// Must run first: every control used below is created inside InitializeComponent.
			InitializeComponent();

			// Populate controls with items from local vars.
			ECD3000RS_IdChip localChipData = new ECD3000RS_IdChip();
			for (int i = 0; i < localChipData.cellDescriptions.Length; i++)
			{
				cboCellDescription.Items.Add(localChipData.cellDescriptions[i]);
			}
			for (int i = 0; i < localChipData.cellOperatingModes.Length; i++)
			{
				cboCellOperatingMode.Items.Add(localChipData.cellOperatingModes[i]);
			}
			for (int i = 0; i < localChipData.cellWorkingElectrodeMatls.Length; i++)
			{
				cboCellWorkingElectrodeMatl.Items.Add(localChipData.cellWorkingElectrodeMatls[i]);
			}


			// A custom format is needed for the CustomFormat string on the next line to take
			// effect.
			dateCellManufactureDate.Format = DateTimePickerFormat.Custom;
			dateCellManufactureDate.CustomFormat = "        dd MMM yyyy";
        }

		/// <summary>
		/// Chains to the parameterless constructor so the controls and combo lists exist before any
		/// field is stored or any slot is read.
		/// </summary>
		public SetCellProperties(ECD3000RS_IdChip[] chipData, UInt32 pstatBits, IConfigSendReceive sendReceive, 
			int usbPort, HelpManager helpManager)
			:this()
		{
			m_helpManager = helpManager;
			m_sendReceive = sendReceive;
			m_usbPort = usbPort;

			// Clone chip data.
			for (int i = 0; i < chipData.Length && i < m_chipData.Length; i++)
			{
				// If chipData has fewer than four entries, the remaining slots keep their default
				// value; entries beyond four are ignored.
				m_chipData[i] = chipData[i];
			}
			m_pstatBits = pstatBits;

			// Initialize controls to the first enabled (pstat slot) button.
			radioCell1.Checked = true;
			// Runs after slot 1 has been read, so enabling and visibility are applied to a
			// populated form; slot 1 is read even if its button ends up disabled.
			SetControlStates();
		}

		/// <summary>
		/// Reapplies the enabled, visible and read-only state of the controls from m_pstatBits and
		/// m_manufMode. It is called after every preset and mode change, so any new control that
		/// depends on manufacturing mode must be added here.
		/// </summary>
		private void SetControlStates()
		{
			if (txtNumElectrodes != null && txtNumElectrodes.Text.Length > 0 && txtNumElectrodes.Text != "?")
			{
				double numElectrodes = double.Parse(txtNumElectrodes.Text);
			}

			// Slot n maps to bit 2n-2 of m_pstatBits. For example, a mask of 0x05 sets bits 0 and
			// 2, which enables radioCell1 and radioCell2 only.
			radioCell1.Enabled = PstatExists(1);
			radioCell2.Enabled = PstatExists(3);
			radioCell3.Enabled = PstatExists(5);
			radioCell4.Enabled = PstatExists(7);

            btnSetAmperometric.Visible = m_manufMode;
            btnSetCoulometric.Visible = m_manufMode;
            btnGetTodaysDate.Visible = m_manufMode;
            btnResetUsageTime.Visible = m_manufMode;
            btnResetIntegration.Visible  = m_manufMode;
            btnSetArray.Visible = m_manufMode;
            btnSetSimulator.Visible = m_manufMode;
            btnSet1Electrode.Visible = m_manufMode;
            btnSet2Electrodes.Visible = m_manufMode;
            btnSet4Electrodes.Visible = m_manufMode;

            btnResetOpTimeChgCntMaxCur.Visible = m_manufMode;

            // Combo boxes and the date picker are disabled, not made read-only, because those
            // controls have no ReadOnly property.
            dateCellManufactureDate.Enabled = m_manufMode;
            cboCellDescription.Enabled = m_manufMode;
            cboCellWorkingElectrodeMatl.Enabled = m_manufMode;
            cboCellOperatingMode.Enabled = m_manufMode;

            txtCellType.ReadOnly = ! m_manufMode;
            txtChan1UsageTimeSec.ReadOnly = ! m_manufMode;
            txtChan2UsageTimeSec.ReadOnly = ! m_manufMode;
            txtChan3UsageTimeSec.ReadOnly = ! m_manufMode;
            txtChan4UsageTimeSec.ReadOnly = ! m_manufMode;
            txtChan1Integration.ReadOnly = ! m_manufMode;
            txtChan2Integration.ReadOnly = ! m_manufMode;
            txtChan3Integration.ReadOnly = ! m_manufMode;
            txtChan4Integration.ReadOnly = ! m_manufMode;
            txtCellModelNum.ReadOnly = ! m_manufMode;
            txtCellProductNum.ReadOnly = ! m_manufMode;
            txtNumElectrodes.ReadOnly = ! m_manufMode;
            txtCellOperatingTime.ReadOnly = ! m_manufMode;
            txtCellMaxCurrent.ReadOnly = ! m_manufMode;
            txtCellChangeCount.ReadOnly = ! m_manufMode;


            txtCellType.Visible = m_manufMode;
            txtChan1UsageTimeSec.Visible = m_manufMode;
            txtChan2UsageTimeSec.Visible = m_manufMode;
            txtChan3UsageTimeSec.Visible = m_manufMode;
            txtChan4UsageTimeSec.Visible = m_manufMode;
            txtChan1Integration.Visible = m_manufMode;
            txtChan2Integration.Visible = m_manufMode;
            txtChan3Integration.Visible = m_manufMode;
            txtChan4Integration.Visible = m_manufMode;
            txtCellModelNum.Visible = m_manufMode;
            txtCellProductNum.Visible = m_manufMode;
            txtNumElectrodes.Visible = m_manufMode;
            txtCellOperatingTime.Visible = m_manufMode;
            txtCellMaxCurrent.Visible = m_manufMode;
            txtCellChangeCount.Visible = m_manufMode;
            dateCellManufactureDate.Visible = m_manufMode;
            cboCellDescription.Visible = m_manufMode;
            cboCellWorkingElectrodeMatl.Visible = m_manufMode;
            cboCellOperatingMode.Visible = m_manufMode;

            lblCellChangeCount.Visible = m_manufMode;
            lblCellDescription.Visible = m_manufMode;
            lblCellManufactureDate.Visible = m_manufMode;
            lblCellMaxCurrent.Visible = m_manufMode;
            lblCellModelNum.Visible = m_manufMode;
            lblCellNumElectrodes.Visible = m_manufMode;
            lblCellOperatingTime.Visible = m_manufMode;
            lblCellOperatingTimeHrs.Visible = m_manufMode;
            lblCellProductNum.Visible = m_manufMode;
            lblCellType.Visible = m_manufMode;
            lblWorkingElectrodeMatl.Visible = m_manufMode;
            lblCellOperatingMode.Visible = m_manufMode;

            lblChan1.Visible = m_manufMode;
            lblChan2.Visible = m_manufMode;
            lblChan3.Visible = m_manufMode;
            lblChan4.Visible = m_manufMode;
            lblChanIntegration.Visible = m_manufMode;
            lblChanUsageTime.Visible = m_manufMode;

            btnSetThisCell.Visible = m_manufMode;


        }

		/// <summary>
		/// Returns the position of text in the combo's items, or 0 when it is absent. A missing
		/// "simulator" entry, for example, selects item 0 instead of throwing on a SelectedIndex of
		/// -1.
		/// </summary>
		private int IndexOfSelectedText(ComboBox cbo, string text)
		{
			int indx = cbo.Items.IndexOf(text);
			if (indx < 0)
				indx = 0; // do not want to return negative number

			return indx;
		}

		/// <summary>
		/// Shifts 1 left by slotNum-1 and masks: slotNum 3 gives 1&lt;&lt;2 = 4, so the result is
		/// true when bit 2 is set.
		/// </summary>
		private bool PstatExists(int slotNum)
		{
			return ((m_pstatBits & (1 << (slotNum - 1))) > 0);
		}

		/// <summary>
		/// Puts "?" in every field so a failed or short read leaves no data from the previously
		/// shown slot. The date is set to 1 Jan 2001, which SetCurrentPropertiesIntoCellChip
		/// rejects as earlier than 2012.
		/// </summary>
		private void ClearCellData()
		{
			txtCellSerialNum.Text = "?";
			txtCellProductNum.Text = "?";
			txtCellType.Text = "?";
			txtCellModelNum.Text = "?";
			dateCellManufactureDate.Value = new DateTime(2001, 1, 1);
			txtNumElectrodes.Text = "?";
			txtCellOperatingTime.Text = "?";
			txtCellMaxCurrent.Text = "?";
			txtChan1UsageTimeSec.Text = "?";
			txtChan2UsageTimeSec.Text = "?";
			txtChan3UsageTimeSec.Text = "?";
			txtChan4UsageTimeSec.Text = "?";
			txtChan1Integration.Text = "?";
			txtChan2Integration.Text = "?";
			txtChan3Integration.Text = "?";
			txtChan4Integration.Text = "?";
			txtCellChangeCount.Text = "?";

			// SelectedIndex is cleared first, otherwise setting Text would pick or keep a list
			// item instead of showing "?".
			cboCellOperatingMode.SelectedIndex = -1;
			cboCellOperatingMode.Text = "?";
			cboCellWorkingElectrodeMatl.SelectedIndex = -1;
			cboCellWorkingElectrodeMatl.Text = "?";
			cboCellDescription.SelectedIndex = -1;
			cboCellDescription.Text = "?";
		}

		/// <summary>
		/// Formats the write command and sends it when m_usbPort is 0 to 9. The reply text is not
		/// examined here; the caller confirms the write by reading the slot back.
		/// </summary>
		private UInt32 SetChipData(UInt32 cellNum, UInt32 writeMode, string serialNum, string productNum,
			UInt32 cellType, string cellModel, string cellDescription, DateTime manufDate, UInt32 numElectrodes,
			int operatingTime, int maxCurrent, int chan1UsageTimeSec, int chan2UsageTimeSec, int chan3UsageTimeSec, int chan4UsageTimeSec,
			double chan1Integration, double chan2Integration, double chan3Integration, double chan4Integration, 
			UInt32 cellChangeCount, UInt32 cellWorkingElectrodeMatl, UInt32 cellOperatingMode, ref UInt32 err, ref string errString)
		{
			// Cleared so the caller never sees an error text from an earlier call.
			errString = String.Empty;

			// Format date 14FEB2012.
			string dateString = manufDate.ToString("ddMMMyyyy", CultureInfo.InvariantCulture);

			// Format command string.
			string cmdStr = String.Format(CultureInfo.InvariantCulture, "SYSTEM:CHIPID,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20},{21}\n",
				cellNum, writeMode, serialNum, productNum, cellType, cellModel, cellDescription, dateString, numElectrodes, operatingTime, maxCurrent, 
				chan1UsageTimeSec, chan2UsageTimeSec, chan3UsageTimeSec, chan4UsageTimeSec, chan1Integration, chan2Integration, chan3Integration, chan4Integration, 
				cellChangeCount, cellWorkingElectrodeMatl, cellOperatingMode);

			// Formatting with the invariant culture keeps the integration doubles using '.' as the
			// decimal separator, so a ',' decimal never splits one value into two fields. The
			// invariant "MMM" gives "Feb", which ExtractChipDate accepts through ToUpper.
			if (this.m_usbPort > -1 && this.m_usbPort < 10)
			{
				string rspStr = null;
				Cursor oldCursor = this.Cursor;
				// The wait cursor covers the blocking exchange, and the previous cursor is
				// restored afterwards.
				this.Cursor = Cursors.WaitCursor;
				m_sendReceive.SendReceiveEx(String.Format("EcdCmd${0}${1}", m_usbPort, cmdStr), out rspStr);
				this.Cursor = oldCursor;
			}

			return 0;
		}

		/// <summary>
		/// Parses a nine-character date of the form ddMMMyyyy. Returns 0 only when the year is
		/// 2001-2099, the month abbreviation is recognised and the day is 1-31; otherwise it
		/// returns 1. Example: "23JAN2012" gives day 23, month 1, year 2012 and returns 0.
		/// </summary>
		private UInt32 ExtractChipDate(string date, ref UInt16 year, ref UInt16 month, ref UInt16 day)
		{
			// Format 23JAN2012
			if (date.Length == 9)
			{
				// UInt16.Parse throws a FormatException if these characters are not digits, so a
				// malformed date raises an exception instead of returning 1.
				day = UInt16.Parse(date.Substring(0, 2));

				year = UInt16.Parse(date.Substring(5, 4));

				// An unrecognised abbreviation leaves month at the caller's value; ExtractChipData
				// passes 0, so the range test then fails.
				string monthStr = date.Substring(2, 3);
				switch (monthStr.ToUpper())
				{
					case "JAN": month = 1; break;
					case "FEB": month = 2; break;
					case "MAR": month = 3; break;
					case "APR": month = 4; break;
					case "MAY": month = 5; break;
					case "JUN": month = 6; break;
					case "JUL": month = 7; break;
					case "AUG": month = 8; break;
					case "SEP": month = 9; break;
					case "OCT": month = 10; break;
					case "NOV": month = 11; break;
					case "DEC": month = 12; break;
				}

				if (year > 2000 && year < 2100 && month > 0 && month < 13
					&& day > 0 && day <= 31)
					return 0;
			}

			return 1;
		}

		/// <summary>
		/// Splits a read reply on commas and newlines, into at most 25 parts. It needs at least 24
		/// parts and maps parts 4 to 23 onto the controls; parts 1 to 3 are not used. A shorter
		/// reply leaves the "?" values from ClearCellData in place.
		/// </summary>
		private void ExtractChipData(string data)
		{
			char[] fields = new char[] { ',', '\n' };

			string[] f = data.Split(fields, 25);
			if (f.Length > 23) // field 0 is command.
			{
				this.txtCellSerialNum.Text = f[4];
				this.txtCellProductNum.Text = f[5];

				ECD3000RS_IdChip localChipData = new ECD3000RS_IdChip();

				// f[6] is Cell type.
				int cellType = int.Parse(f[6]);
				// These codes match the ones SetCurrentPropertiesIntoCellChip sends: 1
				// Coulometric, 2 Array, 3 Amperometric, 4 Simulator.
				switch (cellType)
				{
					case 1: this.txtCellType.Text = "Coulometric"; break;
					case 2: this.txtCellType.Text = "Array"; break;
					case 3: this.txtCellType.Text = "Amperometric"; break;
					case 4: this.txtCellType.Text = "Simulator"; break;
					default: this.txtCellType.Text = "Unknown"; break;
				}
				this.txtCellModelNum.Text = f[7];

				// f[8] is cellDescription.
				string description = f[8];
				// Ends as the index of the matching description, or as the array length when
				// nothing matches. In the no-match case the guard below skips the assignment and
				// the combo stays cleared.
				int iCell = 0;
				foreach(string d in localChipData.cellDescriptions)
				{
					if (d.CompareTo(description) == 0)
						break;
					else
						iCell++;
				}
				if (cboCellDescription.Items.Count > iCell)
					cboCellDescription.SelectedIndex = iCell;

				// f[9] is manufacture date.
				string manDate = f[9];
				UInt16 year = 0, month = 0, day = 0;
				// An unparseable date falls back to 1 Jan 2001, the same value ClearCellData uses.
				UInt32 err = this.ExtractChipDate(manDate, ref year, ref month, ref day);
				if (err == 0)
				{
					this.dateCellManufactureDate.Value = new DateTime((int)year, (int)month, (int)day);
				}
				else
				{
					this.dateCellManufactureDate.Value = new DateTime(2001, 1, 1);
				}

				// f[10] is numElectrodes
				this.txtNumElectrodes.Text = f[10];

				// f[11] is operating time.
				this.txtCellOperatingTime.Text = f[11];

				// f[12] is max current.
				this.txtCellMaxCurrent.Text = f[12];

				// f[13] is chan1 usage time.
				this.txtChan1UsageTimeSec.Text = f[13];

				// f[14] is chan2 usage time.
				this.txtChan2UsageTimeSec.Text = f[14];

				// f[15] is chan3 usage time.
				this.txtChan3UsageTimeSec.Text = f[15];

				// f[16] is chan4 usage time.
				this.txtChan4UsageTimeSec.Text = f[16];

				// f[17] is chan1 integration.
				this.txtChan1Integration.Text = f[17];

				// f[18] is chan2 integration.
				this.txtChan2Integration.Text = f[18];

				// f[19] is chan3 integration.
				this.txtChan3Integration.Text = f[19];

				// f[20] is chan4 integration.
				this.txtChan4Integration.Text = f[20];

				// f[21] is cell change count.
				this.txtCellChangeCount.Text = f[21];

				// f[22] is working electrode material.
				int wEMatl = int.Parse(f[22]);

				// Index 0 is the fallback; codes outside 1 to Length-1 keep it, and the write path
				// rejects it.
				this.cboCellWorkingElectrodeMatl.SelectedIndex = 0;

				if (wEMatl > 0 && wEMatl < localChipData.cellWorkingElectrodeMatls.Length)
					this.cboCellWorkingElectrodeMatl.SelectedIndex = wEMatl;

				// f[23] is operating mode.
				int operMode = int.Parse(f[23]);

				// Same fallback rule as the material: out-of-range codes show index 0, which a
				// write then refuses.
				this.cboCellOperatingMode.SelectedIndex = 0;

				if (operMode > 0 && operMode < localChipData.cellOperatingModes.Length)
					this.cboCellOperatingMode.SelectedIndex = operMode;
			}
		}

		/// <summary>
		/// Closing is handled by the button's DialogResult.OK set in the designer; no work is done
		/// here.
		/// </summary>
		private void bu_OK_Click(object sender, EventArgs e)
		{
		}

		private void bu_Help_Click(object sender, EventArgs e)
		{
			if (this.m_helpManager != null)
				this.m_helpManager.CallHelpSystem(this.Handle, Mivotor.Torrerix.DDK.HelpTopics.TopicId.GENERAL_EditChipDataForECD);
		}

		/// <summary>
		/// The type presets only change the text box. The code reaches the chip only when a write
		/// is started, through its mapping in SetCurrentPropertiesIntoCellChip.
		/// </summary>
		private void btnSetAmperometric_Click(object sender, EventArgs e)
		{
			txtCellType.Text = "Amperometric";

			SetControlStates();
		}

		private void btnSetCoulometric_Click(object sender, EventArgs e)
		{			
			txtCellType.Text = "Coulometric";

			SetControlStates();
		}

		private void btnSetArray_Click(object sender, EventArgs e)
		{
			txtCellType.Text = "Array";

			SetControlStates();
		}

		private void btnSetSimulator_Click(object sender, EventArgs e)
		{
			txtCellType.Text = "Simulator";

			SetControlStates();
		}

		/// <summary>
		/// Sets the date to the current local time; the time of day is dropped when the date is
		/// written as ddMMMyyyy.
		/// </summary>
		private void btnGetTodaysDate_Click(object sender, EventArgs e)
		{
			DateTime now = DateTime.Now;
			dateCellManufactureDate.Value = now;
		}

		/// <summary>
		/// The electrode presets supply the only counts the write accepts: 1, 2 or 4.
		/// </summary>
		private void btnSet1Electrode_Click(object sender, EventArgs e)
		{
			txtNumElectrodes.Text = "1";
			SetControlStates();
		}

		private void btnSet2Electrodes_Click(object sender, EventArgs e)
		{
			txtNumElectrodes.Text = "2";
			SetControlStates();
		}

		private void btnSet4Electrodes_Click(object sender, EventArgs e)
		{
			txtNumElectrodes.Text = "4";
			SetControlStates();
		}

		/// <summary>
		/// These resets change only the text boxes; the chip keeps its values until the next write.
		/// </summary>
		private void btnResetOpTimeChgCntMaxCur_Click(object sender, EventArgs e)
		{
			txtCellOperatingTime.Text = "0";
			txtCellChangeCount.Text = "0";
			txtCellMaxCurrent.Text = "0";
		}

		private void btnResetUsageTime_Click(object sender, EventArgs e)
		{
			txtChan1UsageTimeSec.Text = "0";
			txtChan2UsageTimeSec.Text = "0";
			txtChan3UsageTimeSec.Text = "0";
			txtChan4UsageTimeSec.Text = "0";
		}

		private void btnResetIntegration_Click(object sender, EventArgs e)
		{
			txtChan1Integration.Text = "0";
			txtChan2Integration.Text = "0";
			txtChan3Integration.Text = "0";
			txtChan4Integration.Text = "0";
		}

		private void btnSetThisCell_Click(object sender, EventArgs e)
		{
			SetCurrentPropertiesIntoCellChip();
		}

		/// <summary>
		/// Validates the form in a fixed order, stopping at the first failure with a message and
		/// sending nothing. It then writes the selected slot, reloads the form from the chip, reads
		/// the slot again and compares each field against what was sent.
		/// </summary>
		private void SetCurrentPropertiesIntoCellChip()
		{
			string rspStr = null;

			UInt32 cellToProgram = 0;
			if (radioCell1.Checked) cellToProgram = 1;
			else if (radioCell2.Checked) cellToProgram = 2;
			else if (radioCell3.Checked) cellToProgram = 3;
			else if (radioCell4.Checked) cellToProgram = 4;

			bool inputError = false;
			string errString = "";

			// With no slot selected, ReportInputError receives false and an empty string, so only
			// its "Please select a cell to set." message appears.
			if (cellToProgram == 0)
			{
				ReportInputError(inputError, errString);
				return;
			}
			// Any non-empty value stops ReportInputError from also showing the select-a-cell
			// prompt in the checks below.
			errString = "None";

			UInt32 err = 0;

			// Validate serial number.
			string serialNumber = this.txtCellSerialNum.Text;
			if (this.ValidCellSerialNumber(serialNumber) == false)
			{
				inputError = true;
				// Length and character rules are enforced by ValidCellSerialNumber.
				errString = "Invalid serial number: Must be 8-10 numeric characters with one optional slash (/)";
				ReportInputError(inputError, errString);
				return;
			}
			// Validate product number.
			string prodNumber = this.txtCellProductNum.Text;
			// Accepts 3 to 11 characters. The preset text "6xxx.xxxx" is 9 characters, so it
			// passes.
			if (prodNumber.Length < 3 || prodNumber.Length > (10+1))
			{
				inputError = true;
				errString = "Invalid product number: Must be 3-11 characters.";
				ReportInputError(inputError, errString);
				return;
			}
			// Cell Type
			string cellTypeStr = this.txtCellType.Text;
			UInt32 cellType = 0;
			if (cellTypeStr == "Coulometric") cellType = 1;
			else if (cellTypeStr == "Array") cellType = 2;
			else if (cellTypeStr == "Amperometric") cellType = 3;
			else if (cellTypeStr == "Simulator") cellType = 4;
			else
			{
				inputError = true;
				errString = "Invalid cell type: Must be Coulometric, Amperometric, Array or Simulator.";
			}
			if (inputError)
			{
				ReportInputError(inputError, errString);
				return;
			}

			// Cell model number.
			string cellModel = this.txtCellModelNum.Text;
			if (cellModel.Length < 3 || cellModel.Length > (10+1))
			{
				inputError = true;
				errString = "Invalid cell model number: Must be 3-11 characters.";
				ReportInputError(inputError, errString);
				return;
			}
			string cellDescription = this.cboCellDescription.Text;
			if (cellDescription.Length < 3 || cellDescription.Length > (30+1))
			{
				inputError = true;
				errString = "Invalid cell description: Must be 3-31 characters.";
				ReportInputError(inputError, errString);
				return;
			}
			DateTime manufDate = this.dateCellManufactureDate.Value;
			// The 1 Jan 2001 placeholder from ClearCellData fails here, so a slot that could not
			// be read needs a date chosen before writing.
			if (manufDate < new DateTime(2012, 1, 1))
			{
				inputError = true;
				errString = "Invalid date of manufacture.";
				ReportInputError(inputError, errString);
				return;
			}
			// Adding 0.01 before the cast stops a value such as 3.9999 from truncating to 3. "?"
			// or an empty field makes double.Parse throw a FormatException.
			UInt32 numElectrodes = (UInt32)(double.Parse(this.txtNumElectrodes.Text) + 0.01);
			if (numElectrodes != 1 && numElectrodes != 2 && numElectrodes != 4)
			{
				inputError = true;
				errString = "Invalid number of electrodes: Must be 1, 2 or 4.";
				ReportInputError(inputError, errString);
				return;
			}
			// This check rejects negative values only, so 0 passes.
			int operatingTime = (int)(double.Parse(this.txtCellOperatingTime.Text) + 0.01);
			if (operatingTime < 0)
			{
				inputError = true;
				errString = "Invalid cell operating time: Must be > 0.";
				ReportInputError(inputError, errString);
				return;
			}
			int maxCurrent = (int)(double.Parse(this.txtCellMaxCurrent.Text) + 0.01);
			int chan1UsageTimeSec = (int)(double.Parse(this.txtChan1UsageTimeSec.Text) + 0.01);
			int chan2UsageTimeSec = (int)(double.Parse(this.txtChan2UsageTimeSec.Text) + 0.01);
			int chan3UsageTimeSec = (int)(double.Parse(this.txtChan3UsageTimeSec.Text) + 0.01);
			int chan4UsageTimeSec = (int)(double.Parse(this.txtChan4UsageTimeSec.Text) + 0.01);
			double chan1Integration = double.Parse(this.txtChan1Integration.Text);
			double chan2Integration = double.Parse(this.txtChan2Integration.Text);
			double chan3Integration = double.Parse(this.txtChan3Integration.Text);
			double chan4Integration = double.Parse(this.txtChan4Integration.Text);
			UInt32 cellChangeCount = (UInt32)(double.Parse(this.txtCellChangeCount.Text) + 0.01);

			// The combo index is the material code. Math.Max turns the no-selection value -1 into
			// 0, which the next check treats as unknown.
			UInt32 cellWorkingElectrodeMatl = 0;
			if (cboCellWorkingElectrodeMatl != null)
				cellWorkingElectrodeMatl = (UInt32)Math.Max(0, cboCellWorkingElectrodeMatl.SelectedIndex);

			// Index 0 is the "unknown" material. No selection (-1) counts as 0, so both are
			// rejected here.
			if (cellWorkingElectrodeMatl == 0)
			{
				inputError = true;
				errString = "Cell working electrode material must not be \"unknown\".";
				ReportInputError(inputError, errString);
				return;
			}

			UInt32 cellOperatingMode = 0;
			if (cboCellOperatingMode != null)
				cellOperatingMode = (UInt32)Math.Max(0, cboCellOperatingMode.SelectedIndex);

			if (cellOperatingMode == 0)
			{
				inputError = true;
				errString = "Cell operating mode must not be \"unknown\".";
				ReportInputError(inputError, errString);
				return;
			}

			// Write to cell.
			string errorStr = string.Empty;
			// writeMode 1 is the value used for every write from this form.
			UInt32 rtn = this.SetChipData(cellToProgram, 1, serialNumber, prodNumber,
				cellType, cellModel, cellDescription, manufDate, numElectrodes, operatingTime, maxCurrent, 
				chan1UsageTimeSec, chan2UsageTimeSec, chan3UsageTimeSec, chan4UsageTimeSec, 
				chan1Integration, chan2Integration, chan3Integration, chan4Integration,
				cellChangeCount, cellWorkingElectrodeMatl, cellOperatingMode, ref err, ref errorStr);

			// Reads the chip again on a reported error so the form shows what the chip holds, not
			// the rejected input.
			if (err != 0)
			{
				MessageBox.Show(String.Format("Error writing to chip: {0}", errorStr));
				UpdateAllChipData();
				SetControlStates();
				return;
			}

			// Repopulate cell properties.
			UpdateCellChipData((int)cellToProgram);

			// Confirm save.
			m_sendReceive.SendReceiveEx(String.Format("EcdCmd${0}$SYSTEM:CHIPID,{1}\n", m_usbPort, cellToProgram), out rspStr);
			// Uses the same minimum reply length as UpdateCellChipData. The comparison runs on the
			// values validated above, not on the text boxes that UpdateCellChipData just refilled.
			if (rtn == 0 && rspStr.Length > 21)
			{
				ECD3000RS_IdChip c = new ECD3000RS_IdChip(rspStr);
				if (c != null)
				{
					if (c.Compare(serialNumber, prodNumber, 
						cellType, cellModel, cellDescription, manufDate, numElectrodes, 
						operatingTime, maxCurrent, 
						chan1UsageTimeSec, chan2UsageTimeSec, chan3UsageTimeSec, chan4UsageTimeSec, 
						chan1Integration, chan2Integration, chan3Integration, chan4Integration,
						cellChangeCount, cellWorkingElectrodeMatl, cellOperatingMode))
					{
						MessageBox.Show("Chip successfully programmed.  Chip data reread and confirmed." + "\r\n"
							+ c.FormatChipData((int)cellToProgram, false));
					}
					else
					{
						MessageBox.Show("Data sent to chip was not confirmed.");
					}
				}
			}
			else
			{
				MessageBox.Show("Error writing chip.");
			}
		}

		/// <summary>
		/// The two tests are independent. A real input error shows errString; an empty errString
		/// shows the select-a-cell prompt.
		/// </summary>
		private void ReportInputError(bool inputError, string errString)
		{
			if (inputError) MessageBox.Show(errString);
			if (errString.Length == 0) MessageBox.Show("Please select a cell to set.");
		}

		/// <summary>
		/// Accepts 8 to 10 characters made of digits plus at most one '/'. The slash counts toward
		/// the length: "1234/5678" passes, "12/34/5678" fails on the second slash, and "1234567"
		/// fails on length.
		/// </summary>
		private bool ValidCellSerialNumber(string serNum)
		{
			// Format 8,9,10 numeric characters with optional slash.
			if (serNum.Length < 8 || serNum.Length > 10)
				return false;

			int slashCount = 0;
			for (int indx = 0; indx < serNum.Length; indx++)
			{
				if (serNum[indx] >= '0' && serNum[indx] <= '9')
					continue;
				else if (serNum[indx] == '/')
				{
					if (++slashCount > 1)
						return false;
				}
				else
					return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the seconds value converted to hours, e.g. "7200" shows "(2.00 hrs)". A "?", an
		/// empty field, text of 10 or more characters, or unparseable text shows "(0.00 hrs)".
		/// </summary>
		private void txtCellOperatingTime_TextChanged(object sender, EventArgs e)
		{
			int operatingTimeSec = 0;
			if (this.txtCellOperatingTime != null &&
				this.txtCellOperatingTime.Text != "?" && this.txtCellOperatingTime.Text.Length > 0 && this.txtCellOperatingTime.Text.Length<10)
			{
				double parsedSec;
				if (double.TryParse(this.txtCellOperatingTime.Text, out parsedSec))
					operatingTimeSec = (int)(parsedSec + 0.01);
			}

			float fHours = (float)operatingTimeSec / 3600.0f;
			this.lblCellOperatingTimeHrs.Text = String.Format("({0:F2} hrs)", fHours);
		}

		/// <summary>
		/// CheckedChanged fires on both the button being unchecked and the one being checked. The
		/// guard makes only the newly checked button read its slot, so one click causes one read.
		/// </summary>
		private void radioCell1_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCell1.Checked == false)
				return;
			UpdateCellChipData(1);
		}

		private void radioCell2_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCell2.Checked == false)
				return;
			UpdateCellChipData(2);
		}

		private void radioCell3_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCell3.Checked == false)
				return;
			UpdateCellChipData(3);
		}

		private void radioCell4_CheckedChanged(object sender, EventArgs e)
		{
			if (radioCell4.Checked == false)
				return;
			UpdateCellChipData(4);
		}

		/// <summary>
		/// Clears the fields first, so if the port is out of range or the reply has 21 characters
		/// or fewer, the form shows "?" and not another slot's data.
		/// </summary>
		private void UpdateCellChipData(int cell)
		{
			// Clear controls.
			ClearCellData();

			// Get chip data.
			string rspStr = null;
			if (this.m_usbPort > -1 && this.m_usbPort < 10)
			{
				Cursor oldCursor = this.Cursor;
				this.Cursor = Cursors.WaitCursor;
				m_sendReceive.SendReceiveEx(String.Format("EcdCmd${0}$SYSTEM:CHIPID,{1}\n", m_usbPort, cell), out rspStr);
				this.Cursor = oldCursor;
				if (rspStr.Length > 21)
					ExtractChipData(rspStr);
			}
		}

		/// <summary>
		/// Reads all four slots in turn, then reads again whichever slot is selected. The last read
		/// is therefore the selected slot, and that is the data left in the controls.
		/// </summary>
		private void UpdateAllChipData()
		{
			// Prime the ECD chip call.
			UpdateCellChipData(1);
			UpdateCellChipData(2);
			UpdateCellChipData(3);
			UpdateCellChipData(4);

			// Now get actual data.
			if(radioCell1.Checked)
				UpdateCellChipData(1);

			if (radioCell2.Checked)
				UpdateCellChipData(2);

			if (radioCell3.Checked)
				UpdateCellChipData(3);

			if (radioCell4.Checked)
				UpdateCellChipData(4);
		}

        /// <summary>
        /// Flips the editing mode and reapplies the visibility and read-only rules at once.
        /// </summary>
        private void chkManufMode_CheckedChanged(object sender, EventArgs e)
        {
            this.m_manufMode = chkManufMode.Checked;
            SetControlStates();
        }

		/// <summary>
		/// Refreshes from the hardware and then reapplies control states, because reading resets
		/// the field values but not visibility.
		/// </summary>
		private void btnUpdateChipData_Click(object sender, EventArgs e)
		{
			this.UpdateAllChipData();
			this.SetControlStates();
		}

		/// <summary>
		/// Each model button fills the preset fields and writes them straight away. The serial
		/// number is not preset, so the one already in the box must pass validation or the write
		/// stops.
		/// </summary>
		private void btn6011RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6011RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6014RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6014RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6020RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6020RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6021RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6021RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6030RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6030RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6041RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6041RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6125RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6125RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6150RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6150RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		private void btn6310RS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("6310RS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		/// <summary>
		/// "SimulatorRS" matches the default case in SetCellModelProperties.
		/// </summary>
		private void btnTestRS_Click(object sender, EventArgs e)
		{
			this.SetCellModelProperties("SimulatorRS");
			this.SetCurrentPropertiesIntoCellChip();
		}

		/// <summary>
		/// Fills the form with fixed values for a model name. Coulometric type and material index 2
		/// are set first as defaults, then the matching case overrides some of them. Any name not
		/// listed takes the simulator values. The date is set to now, which passes the 2012 check,
		/// and all counters are set to zero.
		/// </summary>
		private void SetCellModelProperties(string model)
		{
			this.txtCellModelNum.Text = model;

			txtCellType.Text = "Coulometric";
			cboCellWorkingElectrodeMatl.SelectedIndex = 2;
			switch (model)
			{
				case "6020RS":
					this.txtCellProductNum.Text = "6070.2100";
					// Picks the combo item by text; if that description is absent,
					// IndexOfSelectedText selects item 0.
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.guard");
					this.txtNumElectrodes.Text = "1";
					this.cboCellOperatingMode.SelectedIndex = 1;
					break;
				case "6021RS":
					this.txtCellProductNum.Text = "6070.2200";
					this.txtNumElectrodes.Text = "1";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.conditioning");
					this.cboCellOperatingMode.SelectedIndex = 1;
					break;
				case "6014RS":
					this.txtCellProductNum.Text = "6070.2300";
					this.txtNumElectrodes.Text = "2";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.microdialysis");
					this.cboCellOperatingMode.SelectedIndex = 2;
					break;
				case "6011RS":
					this.txtCellProductNum.Text = "6070.2400";
					this.txtNumElectrodes.Text = "2";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.coulometric");
					this.cboCellOperatingMode.SelectedIndex = 2;
					break;
				case "6310RS":
					this.txtCellProductNum.Text = "6070.2500";
					this.txtCellType.Text = "Array";
					this.txtNumElectrodes.Text = "4";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.array");
					this.cboCellOperatingMode.SelectedIndex = 3;
					break;
				case "6041RS":
					this.txtCellProductNum.Text = "6070.3000";
					this.txtCellType.Text = "Amperometric";
					this.txtNumElectrodes.Text = "1";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "ultra.amperometric");
					this.cboCellOperatingMode.SelectedIndex = 1;
					this.cboCellWorkingElectrodeMatl.SelectedIndex = 1;
					break;
				case "6030RS":
					this.txtCellProductNum.Text = "6xxx.xxxx";
					this.txtNumElectrodes.Text = "1";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "reactor.micro");
					this.cboCellOperatingMode.SelectedIndex = 1;
					break;
				case "6125RS":
					this.txtCellProductNum.Text = "6xxx.xxxx";
					this.txtNumElectrodes.Text = "1";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "reactor.analytical");
					this.cboCellOperatingMode.SelectedIndex = 1;
					break;
				case "6150RS":
					this.txtCellProductNum.Text = "6xxx.xxxx";
					this.txtNumElectrodes.Text = "1";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "reactor.semiprep");
					this.cboCellOperatingMode.SelectedIndex = 1;
					break;
				// An unrecognised model name also lands here, so it gets the simulator type,
				// electrode count and material.
				case "SimulatorRS":
				default:
					this.txtCellProductNum.Text = "6070.4100";
					this.txtCellType.Text = "Simulator";
					this.txtNumElectrodes.Text = "4";
					this.cboCellDescription.SelectedIndex = IndexOfSelectedText(cboCellDescription, "simulator");
					this.cboCellOperatingMode.SelectedIndex = 3;
					this.cboCellWorkingElectrodeMatl.SelectedIndex = 8;
					break;
			}
			DateTime now = DateTime.Now;
			dateCellManufactureDate.Value = now;
			txtCellOperatingTime.Text = "0";
			txtCellChangeCount.Text = "0";
			txtCellMaxCurrent.Text = "0";
			txtChan1UsageTimeSec.Text = "0";
			txtChan2UsageTimeSec.Text = "0";
			txtChan3UsageTimeSec.Text = "0";
			txtChan4UsageTimeSec.Text = "0";

			txtChan1Integration.Text = "0";
			txtChan2Integration.Text = "0";
			txtChan3Integration.Text = "0";
			txtChan4Integration.Text = "0";
		}
	}
}
