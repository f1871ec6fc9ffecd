/*
 * Dialog that shows the ID-chip data for one of four cell bays, chosen by radio buttons. For a
 * chip-type cell on USB port 0 to 9, when not simulating, it also lets the user rewrite that bay's
 * working-electrode material and record a working-electrode serial number. The constructor copies
 * the caller's per-bay chip data and serial numbers into four-slot arrays. Each bay change calls
 * ShowChipData, which fills the text, selects the matching material and enables or disables the
 * edit controls. The update button validates the serial, asks the user to confirm, sends a
 * SYSTEM:CHIPID command through IConfigSendReceive, then updates the local copies and sets
 * DataModified for the caller.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Mivotor.ECD3000RS.Shared;
using Mivotor.Torrerix.DDK;

namespace Mivotor.ECD3000RS.Config
{
	public partial class CellProperties : Form
	{
		private System.Windows.Forms.Button bu_Help;
		private System.Windows.Forms.Button bu_OK;
		private System.Windows.Forms.TextBox teBoChipData;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPstats;
		private System.Windows.Forms.ComboBox cboWEMatl;
		private System.Windows.Forms.Label lblWEMatl;
		private System.Windows.Forms.Button bu_UpdateWEM;
		private System.Windows.Forms.RadioButton radioBayA;
		private System.Windows.Forms.RadioButton radioBayB;
		private System.Windows.Forms.RadioButton radioBayC;
		private System.Windows.Forms.RadioButton radioBayD;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtWESerialNum;
		private System.Windows.Forms.Label lblSerialNum;

		/// <summary>
		/// Flag indicating if the user has modified any data using this dialog.
		/// </summary>
		public bool DataModified
		{
			get { return this.m_modified; }
		}

        /// <summary>
        /// Bays A to D map to slots 0 to 3; a slot the constructor did not fill returns null.
        /// </summary>
        public string BayAWeSerialNum
        {
            get { return m_weSerialNum[0]; }
        }

        public string BayBWeSerialNum
        {
            get { return m_weSerialNum[1]; }
        }

        public string BayCWeSerialNum
        {
            get { return m_weSerialNum[2]; }
        }

        public string BayDWeSerialNum
        {
            get { return m_weSerialNum[3]; }
        }

        /// <summary>
        /// One slot per bay, with A at index 0; a null chip slot means that bay has no data.
        /// </summary>
        private readonly ECD3000RS_IdChip[] m_chipData = new ECD3000RS_IdChip[4];
        private readonly string[] m_weSerialNum = new string[4];
        private readonly HelpManager m_helpManager;
        private readonly IConfigSendReceive m_sendReceive;
		private readonly int m_usbPort;
		private readonly bool m_simulate;
		private bool m_modified;

		/// <summary>
		/// The combo is filled with six materials from the chip's table, entries 1 and 3 to 7.
		/// Positions 0 to 5 must stay in the order used by the switches in ShowChipData and
		/// bu_UpdateWEM_Click. Checking bay A here already runs ShowChipData while every chip slot
		/// is still null.
		/// </summary>
		public CellProperties ()
		{
			InitializeComponent ();

			ECD3000RS_IdChip myChip = new ECD3000RS_IdChip ();
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [1]);
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [3]);
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [4]);
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [5]);
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [6]);
			this.cboWEMatl.Items.Add (myChip.cellWorkingElectrodeMatls [7]);

			this.radioBayA.Checked = true;
		}

		/// <summary>
		/// Copies at most four bays; weSerialNums must have at least as many entries as are copied
		/// from chipData. The pstat bits are shown in binary, so 5 becomes 101.
		/// </summary>
		public CellProperties (ECD3000RS_IdChip[] chipData, string[] weSerialNums, uint pstatBits, IConfigSendReceive sendReceive, int usbPort, HelpManager helpManager, bool simulate)
			: this()
		{
			m_simulate = simulate;
			//Assign the help manager
			this.m_helpManager = helpManager;

            //Set server communication object
			this.m_sendReceive = sendReceive;

			this.m_usbPort = usbPort;

			for (int i = 0; i < chipData.Length && i < this.m_chipData.Length; i++)
			{
				this.m_chipData[i] = chipData [i];
                this.m_weSerialNum[i] = weSerialNums[i];
			}

			txtPstats.Text = Convert.ToString (pstatBits, 2);
			ShowChipData ();
		}

		private void radioBayA_CheckedChanged (object sender, EventArgs e)
		{
			ShowChipData();
		}

		private void radioBayB_CheckedChanged (object sender, EventArgs e)
		{
			ShowChipData();
		}

		private void radioBayC_CheckedChanged (object sender, EventArgs e)
		{
			ShowChipData();
		}

		private void radioBayD_CheckedChanged (object sender, EventArgs e)
		{
			ShowChipData();
		}

		private void ShowChipData ()
		{
			// Selected bay as 0 to 3, falling back to bay A when no button is checked.
			int chipIndex = this.radioBayA.Checked ? 0 : this.radioBayB.Checked ? 1 : this.radioBayC.Checked ? 2 : this.radioBayD.Checked ? 3 : 0;
			this.cboWEMatl.Enabled = true;

			if (m_chipData != null && m_chipData.Length > chipIndex && m_chipData [chipIndex] != null)
			{
				teBoChipData.Text = m_chipData [chipIndex].FormatChipData (chipIndex+1, true);

				this.cboWEMatl.SelectedIndex = 1;
				this.cboWEMatl.SelectedIndex = 0;
				// Maps the stored material to the combo position filled in the parameterless
				// constructor; any other material shows free text instead.
				switch ((int)m_chipData [chipIndex].WorkingElectrodeMatl)
				{
					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_GOLD_OR_PLATINUM_RING_DISK_DEGASSE:
					{
						this.cboWEMatl.SelectedIndex = 0;
					}
					break;

					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_GOLD_WORKING_ELECTRODE:
					{
						this.cboWEMatl.SelectedIndex = 1;
					}
					break;

					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_3_4MM:
					{
						this.cboWEMatl.SelectedIndex = 2;
					}
					break;

					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_3_0MM:
					{
						this.cboWEMatl.SelectedIndex = 3;
					}
					break;

					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_2_2MM:
					{
						this.cboWEMatl.SelectedIndex = 4;
					}
					break;

					case (int)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_1_9MM:
					{
						this.cboWEMatl.SelectedIndex = 5;
					}
					break;

					default: 
					{
						this.cboWEMatl.Enabled = true;
						this.cboWEMatl.Text = "PG Or SIM";
					}
					break;
				}

                txtWESerialNum.Text = m_weSerialNum[chipIndex];
			}

            // Editing is allowed only for a port from 0 to 9, a bay with chip data, a chip-type
            // cell and no simulation. For example, port -1 leaves every edit control disabled and
            // the serial box read-only. As a result, the update button can be used only when the
            // selected bay has chip data.
            bool enabled = false;
			if (m_usbPort > -1 && m_usbPort < 10 && m_chipData [chipIndex] != null)
			{
				if (m_chipData [chipIndex].CellType == ECD3000RS_IdChip.enumCellTypes.E_ECD3RS_CELLTYPE_CHIP && m_simulate == false)
				{
					enabled = true;
				}
			}
			lblWEMatl.Enabled = enabled;
			cboWEMatl.Enabled = enabled;
			lblSerialNum.Enabled = enabled;
			txtWESerialNum.Enabled = enabled;
			txtWESerialNum.ReadOnly = !enabled;
			bu_UpdateWEM.Enabled = enabled;
			this.cboWEMatl.Update ();
		}

		/// <summary>
		/// The button and F1 open the same topic; nothing happens if there is no help manager.
		/// </summary>
		private void bu_Help_Click(object sender, System.EventArgs e)
		{
			//Call the help system
			if (this.m_helpManager != null)
			{
				this.m_helpManager.CallHelpSystem(this.Handle, Mivotor.Torrerix.DDK.HelpTopics.TopicId.HID_CELL_PROPERTIES);
			}
		}

		private void CellProperties_HelpRequested (object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			//Call the help system
			if (this.m_helpManager != null)
			{
				this.m_helpManager.CallHelpSystem(this.Handle, Mivotor.Torrerix.DDK.HelpTopics.TopicId.HID_CELL_PROPERTIES);
			}
		}

		/// <summary>
		/// Rejects any character other than letters, digits and $ # _ / . %, and any input over 16
		/// characters. For example, AB-12 fails on the hyphen, while an empty string passes.
		/// </summary>
		private void bu_UpdateWEM_Click (object sender, EventArgs e)
		{
            string newVal = this.txtWESerialNum.Text;
            Regex matchPattern = new Regex("[^a-zA-Z0-9$#_/.%]");

            //Check if any illegal characters in serial number input box
            if (matchPattern.Match(newVal).Success || newVal.Length > 16)
            {
                MessageBox.Show(Properties.Resources.WESerialNumberInvalid);
                return;
            }

			//ask the user to confirm the changes he will be doing.
			if (MessageBox.Show (Properties.Resources.WarnWEMaterialChange, Properties.Resources.DlgTitleSetProperties, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// Bay as a 1-based cell number, A = 1 to D = 4; array slots are addressed as
				// cellChipNum - 1.
				uint cellChipNum = (uint)((this.radioBayA.Checked ? 0x01 : this.radioBayB.Checked ? 0x02 : this.radioBayC.Checked ? 0x03 : this.radioBayD.Checked ? 0x04 : 0x01));
				uint cellWorkingElectrodeMatl;
				// Reverses the combo mapping; no selection (-1) gives the unknown material.
				switch (this.cboWEMatl.SelectedIndex)
				{
					case 0:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_GOLD_OR_PLATINUM_RING_DISK_DEGASSE;
					}
					break;
					case 1:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_GOLD_WORKING_ELECTRODE;
					}
					break;
					case 2:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_3_4MM;
					}
					break;
					case 3:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_3_0MM;
					}
					break;
					case 4:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_2_2MM;
					}
					break;
					case 5:
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_MULTI_MODE_1_9MM;
					}
					break;

					default: 
					{
						cellWorkingElectrodeMatl = (uint)ECD3000RS_IdChip.enumWorkingElectrodeMatls.E_WEMATERIAL_UNKNOWN;
					}
					break;
				}

				// The operating mode is sent back unchanged from the stored chip data. The slot is
				// non-null because the button is enabled only for a bay with chip data.
				uint cellOperatingMode = (uint)this.m_chipData [cellChipNum - 1].OperatingMode;

				if (this.m_usbPort > -1 && this.m_usbPort < 10)
				{
					// Only the material and mode are sent to the instrument. The serial number is
					// kept locally and reaches the caller through the Bay*WeSerialNum properties.
					uint result = SetLimitedChipData (cellChipNum, cellWorkingElectrodeMatl, cellOperatingMode);
					if (result == 0)
					{
						this.m_chipData [cellChipNum - 1].WorkingElectrodeMatl = (ECD3000RS_IdChip.enumWorkingElectrodeMatls)cellWorkingElectrodeMatl;
                        this.m_weSerialNum[cellChipNum - 1] = this.txtWESerialNum.Text;
						// Refreshes the view from the updated chip copy.
						ShowChipData ();
						this.m_modified = true;
					}
				}
			}
		}

		/// <summary>
		/// For bay B this builds SYSTEM:CHIPID,2,0,&lt;material&gt;,&lt;mode&gt;, and for port 3 it
		/// sends EcdCmd$3$ followed by that text. The reply is read into a local and not inspected.
		/// The method returns 0 on every path, so the caller applies the change locally after each
		/// confirmed update.
		/// </summary>
		private uint SetLimitedChipData (uint cellNum, uint cellWorkingElectrodeMatl, uint cellOperatingMode)
		{
			string str = string.Format ("SYSTEM:CHIPID,{0},0,{1},{2}\n", cellNum, cellWorkingElectrodeMatl, cellOperatingMode);

			if (this.m_usbPort > -1 && this.m_usbPort < 10)
			{
				Cursor currentCursor = this.Cursor;
				// The wait cursor is shown only while the command is being sent.
				this.Cursor = Cursors.WaitCursor;

				//send the command to the specified instrument
				string response = null;
				this.m_sendReceive.SendReceiveEx(string.Format("EcdCmd${0}${1}", this.m_usbPort, str), out response);

				this.Cursor = currentCursor;
			}

			return 0;
		}
	}
}
