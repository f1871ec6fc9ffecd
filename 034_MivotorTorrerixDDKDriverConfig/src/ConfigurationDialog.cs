using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Mivotor.Torrerix.DDK.DriverConfig
{
    /// <summary>
    /// The configuration plug-in of the VWD-3100/3400 driver, as the server configuration program
    /// creates it. The dialog shows the configuration report, read-only, with OK and Cancel; the
    /// editing pages are not part of this folder.
    /// </summary>
    [DriverID("VWD-3100")]
    [DriverID("VWD-3400")]
    public class ConfigurationDialog : Form, IConfigurationPlugin
    {
        private string m_Configuration;
        private TextBox m_ReportTextBox;

        public ConfigurationDialog()
        {
            Text = "VWD-3100/3400 Configuration";
            ClientSize = new Size(480, 360);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            m_ReportTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Location = new Point(12, 12), Size = new Size(456, 303), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(312, 325), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(393, 325), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { m_ReportTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            // OK has the focus, so the report is not shown selected.
            ActiveControl = okButton;
        }

        #region IConfigurationPlugin Members

        public string Configuration
        {
            get { return m_Configuration; }
            set { m_Configuration = value; }
        }

        public string ConfigurationReport
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(m_Configuration);
                // The report reads its paths from "Driver/", below the root node.
                return new ReportGenerator(doc.DocumentElement).BuildConfigurationReport();
            }
        }

        public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            m_ReportTextBox.Text = ConfigurationReport;
            return ShowDialog(configDriverExchange.ParentWindow) == DialogResult.OK;
        }

        #endregion
    }
}
