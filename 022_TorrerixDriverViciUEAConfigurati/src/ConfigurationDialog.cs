using System;
using System.Globalization;
using System.Windows.Forms;
using Torrerix.Driver.Vici.UEA.Configuration.Properties.Properties;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace Torrerix.Driver.Vici.UEA.Configuration
{
	[DriverID("ViciUea")]
    [CustomIcon("ViciUea.bmp")]
	public sealed partial class ConfigurationDialog : Form, IConfigurationPlugin, IConfigurationDescriptors
	{
		/// <summary>
		/// Memory area that stores all the configuration parameters defined in the dialog.
		/// </summary>
		private ConfigurationParameters mConfiguration;

		/// <summary>
		/// Use this interface, defined by IConfigSendReceive to send or receive data to or from 
		/// a device.
		/// </summary>
		private IConfigSendReceive mSendReceiveInterface;

        /// <summary>
        /// The HelpManager reference.
        /// </summary>
        private HelpManager m_HelpManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationDialog"/>
		/// </summary>
		public ConfigurationDialog()
		{
			mConfiguration = new ConfigurationParameters();

			InitializeComponent();

			// The three placeholders let the labels be assigned by ValveMode index, so each combo
			// index equals its ValveMode value. LoadFromParameters and SaveToParameters cast
			// between the two, so the enum values must stay within 0 to 2.
			mCurrentValveModeComboBox.Items.Add(string.Empty);
			mCurrentValveModeComboBox.Items.Add(string.Empty);
			mCurrentValveModeComboBox.Items.Add(string.Empty);
			mCurrentValveModeComboBox.Items[(int)ValveMode.Multiposition] = Resources.Multiposition;
			mCurrentValveModeComboBox.Items[(int)ValveMode.TwoPositionsWithoutStops] =
				Resources.TwoPositionsWithoutStops;
			mCurrentValveModeComboBox.Items[(int)ValveMode.TwoPositionsWithStops] = Resources.TwoPositionsWithStops;
            m_HelpManager = new HelpManager();
		}

        /// <summary>
        /// Show an error "MessageBox".
        /// </summary>
        /// <param name="error">The error message text to show.</param>
        /// <param name="icon">The matching icon.</param>
        private static void ShowMessageBox(string error, MessageBoxIcon icon)
        {
            // Zero means no extra options.
            MessageBoxOptions options = 0;
            // Deal with RTL language setting
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                options = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            MessageBox.Show((System.Windows.Forms.IWin32Window)null, error, Resources.VICIUEAConfiguration, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, options);
        }

		/// <summary>
		/// Update the tab controls using the local variables.
		/// </summary>
		private void LoadFromParameters()
		{
			mSerialPortNumericUpDown.Value = mConfiguration.SerialPort;
			mDeviceNameMaskedTextBox.Text = mConfiguration.DeviceName;
			mMainPcbFirmwareVersionTextBox.Text = mConfiguration.MainPcbFirmwareVersion;
			mSerialPcbFirmwareVersionTextBox.Text = mConfiguration.SerialPcbFirmwareVersion;
			mCurrentValveModeComboBox.SelectedIndex = (int)mConfiguration.CurrentValveMode;
			mMaxPositionNumericUpDown.Value = mConfiguration.MaxPosition;
			mSimulationModeCheckBox.Checked = mConfiguration.SimulationMode;
			mNumberOfPortNumericUpDown.Value = mConfiguration.NumberOfPort;
		}

		/// <summary>
		/// Update the local variable using the tab controls.
		/// </summary>
		private void SaveToParameters()
		{
			mConfiguration.SerialPort = (int)mSerialPortNumericUpDown.Value;
			mConfiguration.DeviceName = mDeviceNameMaskedTextBox.Text;
			mConfiguration.SimulationMode = mSimulationModeCheckBox.Checked;
			mConfiguration.CurrentValveMode = (ValveMode)mCurrentValveModeComboBox.SelectedIndex;
			mConfiguration.MaxPosition = (int)mMaxPositionNumericUpDown.Value;
			mConfiguration.NumberOfPort = (int)mNumberOfPortNumericUpDown.Value;
		}

		private void mOkButton_Click(object sender, EventArgs e)
		{
			SaveToParameters();

            string error;
            if (!mConfiguration.ValidateConfigurationParameters(out error))
            {
                ShowMessageBox(error, MessageBoxIcon.Exclamation);
                // The OK button has no DialogResult of its own, so returning keeps the dialog open
                // for correction.
                return;
            }

			//  Send the data to the device. 
			if (GetSetConfigurationFromDevice("SendConfiguration"))
			{
				// Close the dialog with the successful result.
				this.DialogResult = DialogResult.OK;
			}
		}

		private void mCancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void mRetrieveConfigurationButton_Click(object sender, EventArgs e)
		{
			GetSetConfigurationFromDevice("RequestConfiguration");
		}

		/// <summary>
		/// Sends the configuration to the device and gets the updated configuration or
		/// gets the configuration from the device.
		/// </summary>
		private bool GetSetConfigurationFromDevice(string requetIdentifier)
		{
			// The request carries the dialog's current edits, not the last loaded values.
			SaveToParameters();

			SendReceiveRequest request = new SendReceiveRequest(requetIdentifier);

			// Send driver configuration.
			request.Arguments.Add("ConfigurationArgument", mConfiguration.SerializeToXml());
			string serializedResponse;
			mSendReceiveInterface.SendReceiveEx(
				SendReceiveRequestSerializationHelper.Serialize(request),
				out serializedResponse);

			// Get response
			request = SendReceiveRequestSerializationHelper.Deserialize(serializedResponse);
			// The response must carry SendReceiveResult as "True" or "False".
			if (bool.Parse(request.Arguments["SendReceiveResult"]))
			{
				// Update driver configuration.
				if (request.Arguments.ContainsKey("ConfigurationArgument"))
				{
					mConfiguration.DeserializeFromXml(request.Arguments["ConfigurationArgument"]);

					// Update dialog.
					LoadFromParameters();
				}

				return true;
			}
			else
			{
				ShowMessageBox(request.Arguments["SendReceiveErrorMessage"], MessageBoxIcon.Hand);
				return false;
			}
		}

        /// <summary>
        /// Handling the HelpRequested event to display context-sensitive help.
        /// </summary>
        private void ConfigurationDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Show the help topic.
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());

            // Set help request as handled.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Return the current help topic.
        /// </summary>
        /// <returns>The help topic we are looking for.</returns>
        private TopicId GetCurrentHelpTopic()
        {
            TopicId topic;
            // Any page other than Communication maps to the Options topic.
            if (mConfigurationTabControl.SelectedTab == mCommunicationPage)
            {
                topic = TopicId.Valve_Tab_Communication;
            }
            else
            {
                topic = TopicId.Valve_Tab_Options;  // We are on the options sheet
            }

            return topic;
        }

		/// <summary>
		/// Retrieves the configuration when the simulation mode is checked.
		/// </summary>
		private void mSimulationModeCheckBox_Click(object sender, EventArgs e)
		{
			// Checked already holds the new state here. Click, unlike CheckedChanged, does not
			// fire when LoadFromParameters sets Checked, so loading a configuration never starts a
			// retrieval.
			if (mSimulationModeCheckBox.Checked)
			{
				mRetrieveConfigurationButton_Click(this, new EventArgs());
			}
		}

		/// <summary>
		/// Call when the selected Valve Mode is changed.
		/// </summary>
		private void mCurrentValveModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The port count applies only without stops, and the max position only in
			// Multiposition mode.
			mNumberOfPortNumericUpDown.Enabled = mCurrentValveModeComboBox.SelectedIndex == (int)ValveMode.TwoPositionsWithoutStops;
			mMaxPositionNumericUpDown.Enabled = mCurrentValveModeComboBox.SelectedIndex == (int)ValveMode.Multiposition;
			// The minimum is lowered before the value is forced to 2. From the designer minimum of
			// 4, setting 2 first would throw. Switching back to Multiposition raises the minimum
			// to 4, which moves a value of 2 up to 4.
			mMaxPositionNumericUpDown.Minimum = mCurrentValveModeComboBox.SelectedIndex == (int)ValveMode.Multiposition ? 4 : 2;
			if (mCurrentValveModeComboBox.SelectedIndex != (int)ValveMode.Multiposition)
			{
				mMaxPositionNumericUpDown.Value = 2;
			}
		}

		/// <summary>
		/// Call when the simulation mode is checked or not.
		/// </summary>
		private void mSimulationModeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Simulation needs no serial link, so the port and the device query are disabled.
			mSerialPortNumericUpDown.Enabled = !mSimulationModeCheckBox.Checked;
			mRetrieveConfigurationButton.Enabled = !mSimulationModeCheckBox.Checked;
		}

		#region IConfigurationPlugin Members

		/// <summary>
		/// Get or Set the instrument configuration.
		/// </summary>
		public string Configuration
		{
			set
			{
				mConfiguration.DeserializeFromXml(value);
				LoadFromParameters();
			}
			get
			{
				// The host reads the current control values, not only what was last loaded.
				SaveToParameters();
				return mConfiguration.SerializeToXml();
			}
		}

		public string ConfigurationReport
		{
			get { return mConfiguration.Print(); }
		}

		public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
		{
			mSendReceiveInterface = configDriverExchange as IConfigSendReceive;
			ShowDialog(configDriverExchange.ParentWindow);
			// This is OK only when validation and the send both succeeded.
			return DialogResult == DialogResult.OK;
		}

		#endregion

		#region IConfigurationDescriptors Members

		public string ConnectInfo
		{
			get { return mConfiguration.SerialPortString; }
		}

		public string InstrumentInfo(InstrumentID Instrument)
		{
			return "";
		}

		#endregion

        private void buHelp_Click(object sender, EventArgs e)
        {
            // Show the help topic.
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
        }
	}
}
