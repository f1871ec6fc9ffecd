using System;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace RS232InputPortConfig
{
	/// <summary>
	/// This creates a user-interface dialog box that is displayed when the user
	/// edits the RS232InputPort configuration.
	/// </summary>
	[DriverID("Mivotor.RS232InputPort"), CustomIcon("rs232.bmp")]
    public partial class ConfigurationDialog : Form, IConfigurationPlugin
    {
        #region Private variables

		// Used to hold parsed elements of configuration file.
        private XmlNode m_ConfigurationNode;
        /// <summary>
        /// Each node is also kept in its control's Tag. Writing InnerText edits the shared document
        /// directly.
        /// </summary>
        private XmlNode m_DeviceNameNode = null;
        private XmlNode m_DemoModeNode = null;
        private XmlNode m_ComPortNode = null;
        private XmlNode m_SignalTypeNode = null;
        private XmlNode m_InvertSignalNode = null;
        private XmlNode m_BaudRateNode = null;
        private XmlNode m_ParityNode = null;
        private XmlNode m_DataBitsNode = null;
        private XmlNode m_StopBitsNode = null;
        private XmlNode m_DtrEnableNode = null;
        private XmlNode m_RtsEnableNode = null;

		// Connection to RS232InputPort driver for obtaining serial port names.
		private IConfigSendReceive m_SendReceive;

		// User-entered device name.
		private string m_DeviceName = null;
		
		// Used to obtain additional information from RS232 driver.
		private string[] m_InjectSyncList = null;
        /// <summary>
        /// These values are the only choices offered in the baud rate and data bits combo boxes.
        /// </summary>
        private int[] m_ValidBaudRates = new int[] { 1200, 2400, 4800, 9600, 14400, 
                                                    19200, 38400, 57600, 115200 };
        private int[] m_ValidDataBits = new int[] { 5, 6, 7, 8 };

        private HelpManager m_HelpManager;

		private CheckBox checkBoxDemoMode;
		private TabControl tabControlConfiguration;
		private TabPage tabPageGeneral;
		private Label label1;
		private ComboBox comboBoxSignalType;
		private Label labelDeviceName;
		private TextBox textBoxDeviceName;
		private Label labelInjectSync;
		private ComboBox comboBoxComPort;
		private Button buttonHelp;
		private Button buttonOK;
		private Button buttonCancel;
        private ErrorProvider m_ErrorProvider;
		private TabPage tabPageDebug;
		private CheckBox checkBoxDtrEnabled;
		private Label label5;
		private CheckBox checkBoxRtsEnabled;
		private Label label2;
		private ComboBox comboBoxStopBits;
		private Label label3;
		private Label label4;
		private ComboBox comboBoxParity;
        private ComboBox comboBoxBaudRate;
        private ComboBox comboBoxDataBits;
        private CheckBox checkBoxInvertSignal;

        #endregion

		/// <summary>
		/// Constructor
		/// </summary>
        public ConfigurationDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //Initializes the help manager instance.
            m_HelpManager = new HelpManager();
		}

		//****************************************************************
		// IConfigurationPlugin interface members
		//****************************************************************
        #region IConfigurationPlugin Members

		/// <summary>
		/// Configuration offered by the RS232InputPort driver
		/// </summary>
        string IConfigurationPlugin.Configuration
        {
			// Get the configuration information from the dialog.
            get
            {
                // The nodes edited in buttonOK_Click belong to this document, so the saved changes
                // are included here. This getter needs the setter to have run first.
                return m_ConfigurationNode.OuterXml;
            }

			// Store the configuration information in the dialog.
            set
            {
                // Create a new XML document and load it from the config file.
				XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(value);

                // Return a reference to the top level configuration node.
                m_ConfigurationNode = xmlDoc.SelectSingleNode("/Configuration");
                // Every node lookup below assumes the parameter exists. A missing node makes the
                // dereference on the next lines throw, so the XML must carry all eleven
                // parameters.
                m_DeviceNameNode = xmlDoc.SelectSingleNode("Configuration/Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]");
                textBoxDeviceName.Tag = m_DeviceNameNode;
                textBoxDeviceName.Text = m_DeviceNameNode.InnerText;
				m_DeviceName = m_DeviceNameNode.InnerText;

                m_ComPortNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Com Port\"]");
                comboBoxComPort.Tag = m_ComPortNode;
                comboBoxComPort.Text = m_ComPortNode.InnerText;

                m_SignalTypeNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Signal Type\"]");
                comboBoxSignalType.Tag = m_SignalTypeNode;
                // The combo boxes are drop-down lists with no items yet, so setting Text here
                // selects nothing. The real selection is made after the lists are filled in
                // ShowConfigurationDialog.
                comboBoxSignalType.Text = m_SignalTypeNode.InnerText;

                m_InvertSignalNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Invert Signal\"]");
                checkBoxInvertSignal.Tag = m_InvertSignalNode;
                // bool.Parse accepts "True" or "False" in any case and throws on any other text,
                // including an empty value.
                checkBoxInvertSignal.Checked = bool.Parse(m_InvertSignalNode.InnerText);

                m_BaudRateNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Baud Rate\"]");
                comboBoxBaudRate.Tag = m_BaudRateNode;
                comboBoxBaudRate.Text = m_BaudRateNode.InnerText;
                
                m_ParityNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Parity\"]");
                comboBoxParity.Tag = m_ParityNode;
                comboBoxParity.Text = m_ParityNode.InnerText;
                
                m_DataBitsNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Data Bits\"]");
                comboBoxDataBits.Tag = m_DataBitsNode;
                comboBoxDataBits.Text = m_DataBitsNode.InnerText;
                
                m_StopBitsNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"Stop Bits\"]");
                comboBoxStopBits.Tag = m_StopBitsNode;
                comboBoxStopBits.Text = m_StopBitsNode.InnerText;

                m_DtrEnableNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"DTR Enable\"]");
                checkBoxDtrEnabled.Tag = m_DtrEnableNode;
                checkBoxDtrEnabled.Checked = bool.Parse(m_DtrEnableNode.InnerText);

                m_RtsEnableNode = xmlDoc.SelectSingleNode("Configuration/Driver/Communication/Parameter[@name=\"RTS Enable\"]");
                checkBoxRtsEnabled.Tag = m_RtsEnableNode;
                checkBoxRtsEnabled.Checked = bool.Parse(m_RtsEnableNode.InnerText);

                m_DemoModeNode = xmlDoc.SelectSingleNode("Configuration/Driver/Parameter[@name=\"Demo Mode\"]");
                checkBoxDemoMode.Tag = m_DemoModeNode;

                checkBoxDemoMode.Checked = bool.Parse(m_DemoModeNode.InnerText);
                // The demo checkbox is wired to Click, not CheckedChanged, so setting Checked in
                // code does not run the handler. The enabled state must be refreshed explicitly
                // here.
                DisableControlsIfDemoMode();
            }
        }

		/// <summary>
		/// Return a configuration report.
		/// </summary>
		string IConfigurationPlugin.ConfigurationReport
		{
			get
			{
				// The report reads the XML nodes, not the controls, so it shows only values saved
				// by OK or loaded from the configuration.
				StringBuilder strb = new StringBuilder();

				// Create a localized version of the configuration report by formatting
				// a bunch of localized strings.
				strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_DEVICE_NAME,
					m_DeviceNameNode.InnerText));

				// The comparison ignores case because saved values are "True" or "False", while
				// other sources may use lowercase.
				if (string.Equals(m_DemoModeNode.InnerText, "true", StringComparison.OrdinalIgnoreCase))
				{
					strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_DEMO_MODE,
						"On"));
				}
				else
				{
					strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_DEMO_MODE,
						"Off"));
				}

				strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_COM_PORT_NAME,
					m_ComPortNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_SIGNAL_TYPE,
                    m_SignalTypeNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_INVERT_SIGNAL,
                    m_InvertSignalNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_BAUD_RATE,
                    m_BaudRateNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_PARITY,
                    m_ParityNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_DATA_BITS,
                    m_DataBitsNode.InnerText));
                
				strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_STOP_BITS,
                    m_StopBitsNode.InnerText));

                strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_RTS_ENABLE,
                    m_RtsEnableNode.InnerText)); 

				strb.AppendLine("\t" + string.Format(Properties.Resources.MSG_REP_DTR_ENABLE,
					m_DtrEnableNode.InnerText));

				return strb.ToString();
			}
		}

		/// <summary>
		/// Show the configuration dialog.
		/// </summary>
		/// <param name="configDriverExchange">Provides communication interface for the RS232InputPort driver.</param>
		/// <returns></returns>
        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
			// Set the communication interface for the driver.
			m_SendReceive = configDriverExchange as IConfigSendReceive;

			// Ask the driver to return a list of COM ports on this system.
			string ret = null;
			// Read the stored port before the list is loaded so it can be reselected below.
			string currentValue = m_ComPortNode.InnerText;
			m_SendReceive.SendReceive("ListComPorts", ref ret);

			// The driver returns port names joined by '#'. For example, "COM1#COM3" gives two
			// entries.
			m_InjectSyncList = ret.Split('#');
			if (m_InjectSyncList != null)
			{
				int idx = 0;
				int i = 0;

				// Load all of the COM ports into the combo box and find the previously selected one.
				foreach (string ss in m_InjectSyncList)
				{
					comboBoxComPort.Items.Add(ss);
					if (ss == currentValue)
					{
						// If the stored port is not in the list, idx stays 0 and the first port is
						// selected. With duplicates, the last match wins.
						idx = i;
					}
					i++;
				}

				// Restore the previous selection to the combo box.
				comboBoxComPort.SelectedIndex = idx;
			}

            // The signal-type list shows localized text looked up by SerialPinChange member name.
            // The resource keys must match the enum names exactly.
            string[] eSignalTypes = System.Enum.GetNames(typeof(System.IO.Ports.SerialPinChange));
            foreach (string eSignalType in eSignalTypes)
            {
                comboBoxSignalType.Items.Add(Properties.Resources.ResourceManager.GetString(eSignalType));
            }

            // The stored value is the enum name, for example "CtsChanged", and is mapped to its
            // display text here. buttonOK_Click maps it back.
            comboBoxSignalType.Text = Properties.Resources.ResourceManager.GetString(m_SignalTypeNode.InnerText);

            // Parity and stop bits are listed by raw enum name, so the stored text can be selected
            // directly and written back unchanged.
            string[] eParities = System.Enum.GetNames(typeof(System.IO.Ports.Parity));
            foreach (string eParity in eParities)
			{
                comboBoxParity.Items.Add(eParity);
			}
            comboBoxParity.Text = m_ParityNode.InnerText;

            string[] eStopBits = System.Enum.GetNames(typeof(System.IO.Ports.StopBits));
            foreach (string eStopBit in eStopBits)
			{
                comboBoxStopBits.Items.Add(eStopBit);
			}

            comboBoxStopBits.Text = m_StopBitsNode.InnerText;

            foreach (int Baud in m_ValidBaudRates)
            {
                // Items are ints, and Text matches on their string form. For example, a stored
                // "9600" selects 9600, while a value outside this list leaves no item selected.
                comboBoxBaudRate.Items.Add(Baud);
            }
            comboBoxBaudRate.Text = m_BaudRateNode.InnerText;

            foreach (int DataBit in m_ValidDataBits)
            {
                comboBoxDataBits.Items.Add(DataBit);
            }
            comboBoxDataBits.Text = m_DataBitsNode.InnerText;

			textBoxDeviceName.Text = m_DeviceNameNode.InnerText;
            checkBoxDemoMode.Checked = bool.Parse(m_DemoModeNode.InnerText);
            checkBoxInvertSignal.Checked = bool.Parse(m_InvertSignalNode.InnerText);
            checkBoxDtrEnabled.Checked = bool.Parse(m_DtrEnableNode.InnerText);
            checkBoxRtsEnabled.Checked = bool.Parse(m_RtsEnableNode.InnerText);

			// The debug tab is only hidden. Its controls still hold the loaded values, and
			// buttonOK_Click writes them back.
			if (! configDriverExchange.DebugMode)
			{
				tabControlConfiguration.TabPages.Remove(tabPageDebug);
			}

			//show the dialog
			ShowDialog(configDriverExchange.ParentWindow);

            // Esc, the Cancel button and closing the window all yield Cancel. Only buttonOK_Click
            // sets OK.
            if (DialogResult == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Event handlers
		/// <summary>
		/// Process user's click of the Demo mode checkbox.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxDemoMode_CheckedChanged(object sender, EventArgs e)
		{
			DisableControlsIfDemoMode();
		}

		/// <summary>
		/// Disable all driver setup controls if the user has selected
		/// demo mode.
		/// </summary>
		private void DisableControlsIfDemoMode()
		{
			comboBoxComPort.Enabled = ! checkBoxDemoMode.Checked;
            comboBoxSignalType.Enabled = !checkBoxDemoMode.Checked;
            checkBoxInvertSignal.Enabled = !checkBoxDemoMode.Checked;
            comboBoxBaudRate.Enabled = !checkBoxDemoMode.Checked;
            comboBoxDataBits.Enabled = !checkBoxDemoMode.Checked;
            comboBoxParity.Enabled = !checkBoxDemoMode.Checked;
            comboBoxStopBits.Enabled = !checkBoxDemoMode.Checked;
            checkBoxDtrEnabled.Enabled = !checkBoxDemoMode.Checked;
            checkBoxRtsEnabled.Enabled = !checkBoxDemoMode.Checked;
		}

		/// <summary>
		/// Process user's click of the OK button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonOK_Click(object sender, EventArgs e)
        {
			// Get the general tab driver configuration information.
			m_DeviceNameNode.InnerText = textBoxDeviceName.Text;
			// bool.ToString gives "True" or "False", which bool.Parse reads back on the next load.
			m_DemoModeNode.InnerText = checkBoxDemoMode.Checked.ToString();
			m_ComPortNode.InnerText = comboBoxComPort.Text;

            string[] eSignalTypes = System.Enum.GetNames(typeof(System.IO.Ports.SerialPinChange));
            foreach (string eSignalType in eSignalTypes)
            {
                // Reverse lookup from display text to enum name. If no entry matches, the stored
                // signal type is left unchanged.
                if (comboBoxSignalType.Text == Properties.Resources.ResourceManager.GetString(eSignalType))
                {
                    m_SignalTypeNode.InnerText = eSignalType;
                }
            }

			// Get the debug tab driver configuration information.
            m_InvertSignalNode.InnerText = checkBoxInvertSignal.Checked.ToString();
            m_BaudRateNode.InnerText = comboBoxBaudRate.Text; 
            m_ParityNode.InnerText = comboBoxParity.Text;   
            m_DataBitsNode.InnerText = comboBoxDataBits.Text;   
            m_StopBitsNode.InnerText = comboBoxStopBits.Text;  
            m_DtrEnableNode.InnerText = checkBoxDtrEnabled.Checked.ToString();
            m_RtsEnableNode.InnerText = checkBoxRtsEnabled.Checked.ToString();
            
            // buttonOK also has DialogResult OK in the designer, so the form closes after this
            // handler has copied the values into the nodes.
            DialogResult = DialogResult.OK;
        }

		/// <summary>
		/// Process user's click of the Cancel button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

		/// <summary>
		/// Process user's click of the Help button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonHelp_Click(object sender, EventArgs e)
        {
            //Call the "How do I configure the driver?" topic for the current (active) tab.
            m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
        }

		/// <summary>
		/// Process F1 request.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="hlpevent"></param>
		private void ConfigurationDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			//Call the "How do I configure the driver?" topic for the current (active) tab.
			m_HelpManager.CallHelpSystem(this.Handle, this.GetCurrentHelpTopic());
			// Marking the event handled stops F1 from also reaching the parent window.
			hlpevent.Handled = true;
		}

		/// <summary>
		/// Get names of help topics.
		/// </summary>
		/// <returns></returns>
		private TopicId GetCurrentHelpTopic()
		{
			// Matches on the tab page names set in the designer. Any other tab falls back to the
			// general help topic.
			switch (tabControlConfiguration.SelectedTab.Name)
			{
				case "tabPageGeneral":
					return TopicId.DriverConfigGeneral;

                case "tabPageDebug":
                    return TopicId.DriverConfigDebug;

                default:
                    return TopicId.DriverConfigGeneral;
			}
        }

        #endregion Event handlers

        #region Validation

		/// <summary>
		/// Process user's leaving the device name text box and store the new value
		/// for later comparison.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxDeviceName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string errorString;
            TextBox sendingBox = sender as TextBox;

			// A name equal to the last accepted one skips validation entirely, so an unchanged
			// name never shows an error.
			if ((! m_DeviceName.Equals(sendingBox.Text)) && (! ValidateDeviceName(sendingBox.Text, out errorString)))
            {
                m_ErrorProvider.SetError(textBoxDeviceName, errorString);
                e.Cancel = true;
            }
        }

		/// <summary>
		/// Process change to device name text box by removing validation error.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void textBoxDeviceName_Validated(object sender, EventArgs e)
        {
            TextBox sendingBox = sender as TextBox;
			// Record the accepted name so later edits are compared against it rather than against
			// the loaded value.
			m_DeviceName = sendingBox.Text;
            // An empty string removes the error icon set by the Validating handler.
            m_ErrorProvider.SetError(textBoxDeviceName, "");
        }

		/// <summary>
		/// Check whether the user's device name entry equals the stored
		/// device name.
		/// </summary>
		/// <param name="deviceName"></param>
		/// <param name="errorString"></param>
		/// <returns></returns>
		private bool CheckDuplicateDeviceNames(string deviceName, out string errorString)
        {
            errorString = string.Empty;
            if (m_DeviceName.Equals(deviceName))
            {
                errorString = Properties.Resources.DeviceNameExists;
                return false;
            }
            return true;
        }

		/// <summary>
		/// Validate the user's entry for the device name.  Must be of proper
		/// length and contain only acceptable characters for use as a registry
		/// key.
		/// </summary>
		/// <param name="deviceName"></param>
		/// <param name="errorString"></param>
		/// <returns></returns>
        private bool ValidateDeviceName(string deviceName, out string errorString)
        {
            errorString = string.Empty;
            if (deviceName.Length == 0)
            {
                errorString = Properties.Resources.DeviceNameEmpty;
                return false;
            }

            // Because this names a registry key, don't allow some
            // punctuation characters.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^\d|[^a-zA-Z0-9_%]");
            // The pattern matches either a leading digit or any character outside ASCII letters,
            // digits, '_' and '%'. For example, "Pump_1" passes, while "1Pump" and "My Pump" fail.
            if (r.Match(deviceName).Success)
            {
                errorString = Properties.Resources.DeviceNameInvalid;
                return false;
            }

            // Length is checked after the character test, so a 25-character name with a space
            // reports the invalid-character message, not the too-long one.
            if (deviceName.Length > 24)
            {
                errorString = Properties.Resources.DeviceNameTooLong;
                return false;
            }
            
            if (!CheckDuplicateDeviceNames(deviceName, out errorString))
            {
                return false;
            }
            
            return true;
        }
        #endregion
    }
}
