/*
 * Edits an XML driver configuration through a modal form. The Configuration setter parses the XML,
 * finds three Parameter nodes (demo mode, device name and port) and copies their text into the
 * controls. ShowConfigurationDialog fills the port list from the driver exchange and shows the
 * form. OK writes the control values back into those same nodes, so the Configuration getter and
 * the report return the edited values. The setter must run first, because every other member reads
 * the stored nodes.
 */
using System.Windows.Forms;
using System.Xml;
using PELC200OvenConfig.Properties;
using System;
using System.Text;

namespace Mivotor.Torrerix.DDK.PELC200OvenConfig
{
    [CustomIcon("PELC200Oven.bmp")]
    [DriverID("Mivotor.GalleVan.LC200.Oven")]
    public partial class ConfigurationDialog : Form, IConfigurationPlugin
    {
        string IConfigurationPlugin.Configuration
        {
            get
            {
                // Returns the whole Configuration element, including any values written back by
                // OK.
                return m_ConfigurationNode.OuterXml;
            }

            set
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(value);
                // The nodes taken from this document stay attached to it, so later changes to
                // their InnerText show up in OuterXml.
                m_ConfigurationNode = doc.SelectSingleNode("/Configuration");

                m_DemoModeNode = m_ConfigurationNode.SelectSingleNode("Driver/Parameter[@name=\"Demo Mode\"]");
                this.checkBoxDemoMode.Tag = m_DemoModeNode;
                // Boolean.Parse accepts "True" or "False" in any case and throws FormatException
                // on any other text.
                this.checkBoxDemoMode.Checked = Boolean.Parse(m_DemoModeNode.InnerText);

                m_DeviceNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]");
                this.textBoxDeviceName.Tag = m_DeviceNameNode;
                this.textBoxDeviceName.Text = m_DeviceNameNode.InnerText;

                m_COMPortNode = m_ConfigurationNode.SelectSingleNode("Driver/Communication/Parameter[@name=\"Port\"]");
                this.comboBoxCOMPort.Tag = m_COMPortNode;
                // The real selection is made later in ShowConfigurationDialog, once the port list
                // has been loaded.
                this.comboBoxCOMPort.Text = m_COMPortNode.InnerText;
            }
        }

        string IConfigurationPlugin.ConfigurationReport
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                builder.AppendFormat("\t" + Resources.MSG_Oven_Report_DeviceName + "\r\n",
                    m_DeviceNameNode.InnerText);
                // The port appears in the report only when demo mode is off.
                if (Boolean.Parse(m_DemoModeNode.InnerText))
                {
                    builder.AppendLine("\t" + Resources.MSG_Oven_Report_DemoMode_On);
                }
                else
                {
                    builder.AppendFormat("\t" + Resources.MSG_Oven_Report_ComPort + "\r\n",
                        m_COMPortNode.InnerText);
                    builder.AppendLine("\t" + Resources.MSG_Oven_Report_DemoMode_Off);
                }
                return builder.ToString();
            }
        }

        bool IConfigurationPlugin.ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            m_SendReceive = configDriverExchange as IConfigSendReceive;

            string portNames = null;
            string PortName = m_COMPortNode.InnerText;

            m_SendReceive.SendReceive("ListComPorts", ref portNames);
            // The driver returns all port names as one '#'-separated string; for example
            // "COM1#COM3" gives two entries.
            m_PortNames = portNames.Split('#');
            if (m_PortNames != null)
            {
                int selectionIndex = 0;
                int index = 0;
                foreach (String name in m_PortNames)
                {
                    comboBoxCOMPort.Items.Add(name);
                    // The last matching name wins, and index 0 is used if none matches. For
                    // example, with "COM1#COM3" and a saved port of "COM3", index 1 is selected.
                    if (name == PortName)
                    {
                        selectionIndex = index;
                    }
                    index++;
                }
                comboBoxCOMPort.SelectedIndex = selectionIndex;
            }

            // This sets the starting state; the CheckedChanged handler keeps the port box in step
            // afterwards.
            this.comboBoxCOMPort.Enabled = !this.checkBoxDemoMode.Checked;

            this.ShowDialog(configDriverExchange.ParentWindow);

            // Closing the window without OK also gives Cancel, so the edits are reported as
            // discarded.
            if (this.DialogResult == DialogResult.Cancel)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void checkBoxDemoMode_CheckedChanged(object sender, System.EventArgs e)
        {
            this.comboBoxCOMPort.Enabled = !this.checkBoxDemoMode.Checked;
        }

        private void button_OK_Click(object sender, System.EventArgs e)
        {
            // bool.ToString writes "True" or "False", which the setter and the report can parse
            // back.
            m_DemoModeNode.InnerText = this.checkBoxDemoMode.Checked.ToString();
            m_DeviceNameNode.InnerText = this.textBoxDeviceName.Text;
            // The port is saved even in demo mode, so it is kept for when demo mode is turned off.
            m_COMPortNode.InnerText = this.comboBoxCOMPort.Text;
            // Setting DialogResult closes the modal form and returns control to ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void button_Cancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private XmlNode m_ConfigurationNode;
        private XmlNode m_DeviceNameNode;
        private XmlNode m_DemoModeNode;
        private XmlNode m_COMPortNode;
        private IConfigSendReceive m_SendReceive;
        private string[] m_PortNames;
        private HelpManager m_HelpManager;

        public ConfigurationDialog()
        {
            InitializeComponent();

            m_HelpManager = new HelpManager();
        }

        private void ConfigurationDialog_Load(object sender, System.EventArgs e)
        {
        }

        #region Help Support

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
        }

        private void Config_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_HelpManager.CallHelpSystem(this.Handle, GetCurrentHelpTopic());
            // Marking the event handled stops it from passing on to the parent window.
            hlpevent.Handled = true;
        }

        private HelpTopics.TopicId GetCurrentHelpTopic()
        {
            // Every help request opens this one topic, whatever control has focus.
            return HelpTopics.TopicId.Dialog_Configure_PELC200;
        }

        #endregion
    }
}
