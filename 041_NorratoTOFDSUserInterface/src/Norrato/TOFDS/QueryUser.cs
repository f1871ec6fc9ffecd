/*
 * Shows a modal prompt built from QueryUserEventArgs in one of two modes chosen by the text it is
 * given. The constructor wraps the text in an <xml> root and turns each WizardPage element into a
 * WizardPage, with its caption, a decoded image and WizardButton entries. With no pages it builds
 * a plain prompt label and a row of buttons from e.Buttons, and a click records the button caption
 * and closes the form. With pages it builds status, title, image and button panels, and the Shown
 * handler draws the current page through GotoPage. Later, UpdateArguments can change the page and
 * the tool labels. Wizard button clicks run each button's '|'-separated actions in order, which
 * can set status text, raise QueryUserActionRequired, change page or close the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Norrato.TOFDS.Sequencing;
using System.Xml;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS
{
    public partial class QueryUser : Form
    {
        /// <summary>
        /// Raised from OnWizardButtonClick for an "Action:" entry, after the wizard buttons are
        /// disabled; handlers read ActionRequired to learn which action was asked for.
        /// </summary>
        public event EventHandler QueryUserActionRequired;
        // Variables set during inialisation
        private string m_ButtonSelected;
        /// <summary>
        /// In prompt mode this is the caption of the clicked button. In wizard mode it is the whole
        /// action string that closed the form. It stays empty when the form closes without such a
        /// click, and stays null if the constructor failed before its last step.
        /// </summary>
        public string ButtonSelected
        {
            get { return m_ButtonSelected; }
        }

        private string m_ActionRequired;
        /// <summary>
        /// Holds the full "Action:..." string, prefix included, of the last action raised.
        /// </summary>
        public string ActionRequired
        {
            get { return m_ActionRequired; }
        }

        private Guid m_idProc;
        private string m_sQueue;
        private List<WizardPage> m_Pages;

        public string SampleQueue
        {
            get { return m_sQueue; }
        }

        public Guid SampleIdentifier
        {
            get { return m_idProc; }
        }

        /// <summary>
        /// Any exception thrown while building the form is caught and passed to Tracer.Exception,
        /// so the caller still gets a form, possibly with only the designer layout.
        /// </summary>
        public QueryUser(QueryUserEventArgs e)
        {
            try
            {
                InitializeComponent();
                Tracer.Info("QueryUser Entered");
                m_idProc = e.ProcessId;
                m_sQueue = e.Queue;

                this.Text = e.Caption;

                int iPos;
                string sText = e.Text;
                m_Pages = new List<WizardPage>();

                // Expected wizard format:
                //
                // <WizardPage Name='Start'>
                // <Caption>Welcome to the waking up the TOFDS wizard</Caption>
                // <Image>blob data. base64 encoded</Image>
                // <Button Text='Go To Page 1'>Goto:PageA</Button>
                // <Button Text='Noddy'>Data Goes Here</Button>
                // </WizardPage>
                // <WizardPage Name='PageA'>
                // <Caption>Getting Started</Caption>
                // <Image>blob data. base64 encoded</Image>
                // <Button Text='Button12'>Data Goes Here</Button>
                // </WizardPage>
                // <CurrentTool>T2H2N2</CurrentTool>
                // <RequiredTool>Unknown</RequiredTool>

#region Get data from input string
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver set, no external resources named in the text are fetched while
                // it is loaded.
                xmlDoc.XmlResolver = null;
                // The wrapping root lets the text hold several top-level elements (pages,
                // CurrentTool, RequiredTool) and still load as one document. This is why the paths
                // below start with "xml/".
                xmlDoc.LoadXml(string.Format("<xml>{0}</xml>", sText));

                XmlNodeList wizardNodes = xmlDoc.SelectNodes("xml/WizardPage");
                if (wizardNodes != null)
                {
                    foreach (XmlNode wizardNode in wizardNodes)
                    {
                        // Each page is parsed again from its own OuterXml. A page without a Name
                        // attribute throws here and ends construction in the catch below.
                        WizardPage wizardPage = new WizardPage(wizardNode.OuterXml);
                        m_Pages.Add(wizardPage);
                    }
                }
#endregion

                // If no wizards are present revert to the original form with the image.
                if (m_Pages.Count == 0)
                {
                    // InitializeComponent adds no controls, so the prompt layout starts from an
                    // empty form.
                    this.Controls.Clear();

                    labelPrompt = new Label();
                    labelPrompt.Location = new Point (12, 9);
                    labelPrompt.Name = "labelPrompt";
                    labelPrompt.Size = new Size(379, 61);
                    labelPrompt.TabIndex = 0;
                    labelPrompt.Text = "label1";
                    this.Controls.Add(labelPrompt);

                    // Turns each '|' into a line break, so "Insert tool|Press OK" shows on two
                    // lines.
                    while ((iPos = sText.IndexOf('|')) >= 0)
                    {
                        sText = sText.Substring(0, iPos) + "\r\n" + sText.Substring(iPos + 1);
                    }

                    int iBottomPos;
                    using (Graphics graphics = labelPrompt.CreateGraphics())
                    {
                        SizeF size = graphics.MeasureString(sText, labelPrompt.Font, labelPrompt.Width);
                        // The label is made tall enough for the wrapped text at its fixed width,
                        // plus one extra line of height as a margin.
                        labelPrompt.Height = (int)(size.Height + graphics.MeasureString("X", labelPrompt.Font).Height);
                    }
                    labelPrompt.Text = sText;
                    iBottomPos = labelPrompt.Bottom + 12;

                    List<string> sButtons = e.Buttons;

                    SizeF buttonTextSize = new SizeF();

                    // Buttons are laid out right to left, starting at the label's right edge (12 +
                    // 379 = 391), so the first entry in e.Buttons is the rightmost one.
                    int iX = labelPrompt.Right;

                    for (int iLoop = 0; iLoop < sButtons.Count; iLoop++)
                    {
                        string sButton = sButtons[iLoop];
                        string sMessage = string.Empty;
                        // An entry such as "OK=Proceed" splits into caption "OK" and message
                        // "Proceed". An '=' at index 0 is not a separator, because the test needs
                        // a position greater than zero.
                        if ((iPos = sButtons[iLoop].IndexOf('=')) > 0)
                        {
                            sButton = sButtons[iLoop].Substring(0, iPos).Trim();
                            sMessage = sButtons[iLoop].Substring(iPos + 1).Trim();
                        }
                        Button button = new Button();
                        using (Graphics graphics = button.CreateGraphics())
                        {
                            buttonTextSize = graphics.MeasureString(sButtons[iLoop], button.Font);
                        }

                        // Width is the measured text plus 8, but at least 75. A 40-pixel text
                        // gives max(48, 75) = 75, so the first button starts at 391 - 75 = 316.
                        iX -= (int)Math.Max(buttonTextSize.Width + 8, 75.0);
                        button.Location = new Point(iX, labelPrompt.Bottom + 12);
                        button.Name = "button" + iLoop.ToString();
                        // Uses the same width rule as the position step above, so each button ends
                        // where the previous one began, less the 6-pixel gap.
                        button.Size = new Size((int)Math.Max(buttonTextSize.Width + 8, 75.0), 23);
                        button.TabIndex = iLoop + 1;
                        button.Text = sButton;
                        if ((sMessage != null) && (!string.IsNullOrEmpty(sMessage.Trim())))
                        {
                            // The message is stored only when it is not blank; OnButtonClick
                            // reports the caption, not this tag.
                            button.Tag = sMessage;
                        }
                        button.UseVisualStyleBackColor = true;
                        button.Click += new EventHandler(OnButtonClick);

                        this.Controls.Add(button);

                        iBottomPos = button.Bottom + 12;
                        // A 6-pixel gap between buttons: the second 75-wide button starts at 316 -
                        // 6 - 75 = 235.
                        iX -= 6;
                    }

                    // Keeps the designer width and fits the height to the button row plus 12. With
                    // no buttons it fits the label instead.
                    this.ClientSize = new Size(this.ClientSize.Width, iBottomPos);
                }
                // Else revert to using the "Wizard" pages
                else
                {
                    this.Controls.Clear();
                    // The designer does not create these panels, so on this path they are null;
                    // the checks keep the clears from throwing.
                    if ( panelButtonArray != null )
                        panelButtonArray.Controls.Clear();
                    if (panelStatus != null)
                        panelStatus.Controls.Clear();
                    if (panelTitle != null)
                        panelTitle.Controls.Clear();

                    this.panelStatus = new System.Windows.Forms.Panel();
                    this.panelTitle = new System.Windows.Forms.Panel();
                    this.panelButtonArray = new System.Windows.Forms.Panel();
                    this.labelPageDescription = new System.Windows.Forms.Label();
                    this.labelCurrentToolDescription = new System.Windows.Forms.Label();
                    this.labelRequiredToolDescription = new System.Windows.Forms.Label();
                    this.labelCurrentToolValue = new System.Windows.Forms.Label();
                    this.labelRequiredToolValue = new System.Windows.Forms.Label();
                    this.labelStatus = new System.Windows.Forms.Label();
                    this.imageDiagram = new System.Windows.Forms.PictureBox();
                    this.panelStatus.SuspendLayout();
                    this.panelTitle.SuspendLayout();
                    this.panelButtonArray.SuspendLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.imageDiagram)).BeginInit();
                    // Layout is suspended on every container while the child controls are
                    // configured, and it is resumed in the same order further down.
                    this.SuspendLayout();
                    // 
                    // panelSatus
                    // 
                    this.panelStatus.Controls.Add(this.labelCurrentToolDescription);
                    this.panelStatus.Controls.Add(this.labelCurrentToolValue);
                    this.panelStatus.Controls.Add(this.labelRequiredToolDescription);
                    this.panelStatus.Controls.Add(this.labelRequiredToolValue);
                    this.panelStatus.Dock = System.Windows.Forms.DockStyle.Top;
                    this.panelStatus.Location = new System.Drawing.Point(0, 4);
                    this.panelStatus.Name = "PanelSatus";
                    this.panelStatus.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
                    this.panelStatus.Size = new System.Drawing.Size(576, 40);
                    this.panelStatus.TabIndex = 0;
                    // 
                    // labelCurrentToolDescription
                    // 
                    this.labelCurrentToolDescription.AutoSize = true;
                    this.labelCurrentToolDescription.Location = new System.Drawing.Point(0, 4);
                    this.labelCurrentToolDescription.Name = "LabelCurrentToolDescription";
                    this.labelCurrentToolDescription.Size = new System.Drawing.Size(68, 13);
                    this.labelCurrentToolDescription.TabIndex = 0;
                    this.labelCurrentToolDescription.Text = "Current Tool:";
                    // 
                    // labelCurrentToolValue
                    // 
                    this.labelCurrentToolValue.AutoSize = true;
                    this.labelCurrentToolValue.Location = new System.Drawing.Point(0, 24);
                    this.labelCurrentToolValue.Name = "LabelCurrentToolValue";
                    this.labelCurrentToolValue.Size = new System.Drawing.Size(33, 13);
                    this.labelCurrentToolValue.TabIndex = 1;
                    this.labelCurrentToolValue.Text = "None";
                    // 
                    // labelRequiredToolDescription
                    // 
                    this.labelRequiredToolDescription.AutoSize = true;
                    this.labelRequiredToolDescription.Location = new System.Drawing.Point(292, 4);
                    this.labelRequiredToolDescription.Name = "LabelRequiredToolDescription";
                    this.labelRequiredToolDescription.Size = new System.Drawing.Size(77, 13);
                    this.labelRequiredToolDescription.TabIndex = 2;
                    this.labelRequiredToolDescription.Text = "Required Tool:";
                    // 
                    // labelRequiredToolValue
                    // 
                    this.labelRequiredToolValue.AutoSize = true;
                    this.labelRequiredToolValue.Location = new System.Drawing.Point(292, 24);
                    this.labelRequiredToolValue.Name = "LabelRequiredToolValue";
                    this.labelRequiredToolValue.Size = new System.Drawing.Size(33, 13);
                    this.labelRequiredToolValue.TabIndex = 3;
                    this.labelRequiredToolValue.Text = "None";
                    // 
                    // labelStatus
                    // 
                    this.labelStatus.AutoSize = true;
                    this.labelStatus.Location = new System.Drawing.Point(0, 8);
                    this.labelStatus.Name = "LabelStatus";
                    this.labelStatus.Size = new System.Drawing.Size(0, 13);
                    this.labelStatus.TabIndex = 0;
                    //
                    // panelTitle
                    //
                    this.panelTitle.Controls.Add(this.labelPageDescription);
                    this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
                    this.panelTitle.Location = new System.Drawing.Point(0, 44);
                    this.panelTitle.Name = "PanelTitle";
                    this.panelTitle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
                    this.panelTitle.Size = new System.Drawing.Size(576, 30);
                    this.panelTitle.TabIndex = 0;
                    // 
                    // labelPageDescription
                    // 
                    this.labelPageDescription.AutoSize = true;
                    this.labelPageDescription.Location = new System.Drawing.Point(0, 8);
                    this.labelPageDescription.Name = "LabelPageDescription";
                    this.labelPageDescription.Size = new System.Drawing.Size(35, 13);
                    this.labelPageDescription.TabIndex = 1;
                    this.labelPageDescription.Text = "label1";
                    // 
                    // panelButtonArray
                    // 
                    this.panelButtonArray.Controls.Add(this.labelStatus);
                    this.panelButtonArray.Dock = System.Windows.Forms.DockStyle.Bottom;
                    this.panelButtonArray.Location = new System.Drawing.Point(0, 363);
                    this.panelButtonArray.Name = "PanelButtonArray";
                    this.panelButtonArray.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
                    this.panelButtonArray.Size = new System.Drawing.Size(576, 30);
                    this.panelButtonArray.TabIndex = 2;
                    // 
                    // imageDiagram
                    // 
                    this.imageDiagram.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                    this.imageDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
                    this.imageDiagram.Location = new System.Drawing.Point(4, 74);
                    this.imageDiagram.Name = "ImageDiagram";
                    this.imageDiagram.Size = new System.Drawing.Size(576, 300);
                    this.imageDiagram.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
                    this.imageDiagram.TabIndex = 0;
                    this.imageDiagram.TabStop = false;
                    // 
                    // QueryUser
                    // 
                    this.Controls.Add(this.imageDiagram);
                    this.Controls.Add(this.panelTitle);
                    this.Controls.Add(this.panelStatus);
                    this.Controls.Add(this.panelButtonArray);

                    // The page is drawn only when the form is first shown, so GotoPage positions
                    // its buttons against the width the button panel has after ClientSize is set
                    // below.
                    this.Shown += new System.EventHandler(this.QueryUser_Shown);

                    this.panelStatus.ResumeLayout(false);
                    this.panelStatus.PerformLayout();
                    this.panelTitle.ResumeLayout(false);
                    this.panelTitle.PerformLayout();
                    this.panelButtonArray.ResumeLayout(false);
                    this.panelButtonArray.PerformLayout();
                    ((System.ComponentModel.ISupportInitialize)(this.imageDiagram)).EndInit();
                    this.ResumeLayout(false);
                    this.PerformLayout();

                    this.Text = e.Caption;

                    // Sort out the tools atfer showing the wizard pages....
                    XmlNode attribute = xmlDoc.SelectSingleNode("xml/CurrentTool");
                    // Tool labels keep their "None" text when the element is absent.
                    if (attribute != null)
                    {
                        labelCurrentToolValue.Text = attribute.InnerText;
                    }
                    attribute = xmlDoc.SelectSingleNode("xml/RequiredTool");
                    if (attribute != null)
                    {
                        labelRequiredToolValue.Text = attribute.InnerText;
                    }

                    attribute = xmlDoc.SelectSingleNode("xml/CurrentPage");
                    if (attribute != null)
                    {
                        // A CurrentPage element picks the first page shown. Otherwise the first
                        // WizardPage in document order is used; m_Pages is not empty on this
                        // branch, so index 0 exists.
                        m_CurrentPage = attribute.InnerText;
                    }
                    else
                    {
                        m_CurrentPage = m_Pages[0].PageName;
                    }

                    // Wizard mode uses a fixed client size regardless of content.
                    this.ClientSize = new Size(576, 412);
                }
                m_ButtonSelected = string.Empty;
            }
            catch (Exception ex)
            {

                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Name of the page shown or to be shown. It is set in the constructor, by UpdateArguments
        /// and by "Goto:" actions, and read by the Shown handler.
        /// </summary>
        private string m_CurrentPage = string.Empty;

        private void QueryUser_Shown(object sender, EventArgs e)
        {
            GotoPage(m_CurrentPage);
        }

        /// <summary>
        /// Called on an open form to push new state. Text that does not start with '&lt;' is
        /// ignored, and parse errors are traced and swallowed.
        /// </summary>
        public void UpdateArguments(QueryUserEventArgs e)
        {
            try
            {
                if (e.Text.StartsWith("<"))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(string.Format("<xml>{0}</xml>", e.Text));

                    XmlNode attribute = xmlDoc.SelectSingleNode("xml/CurrentPage");
                    if (attribute != null)
                    {
                        // The compare here is case-sensitive, so a name differing only in case
                        // still triggers GotoPage, which then matches the same page without regard
                        // to case.
                        if (attribute.InnerText != m_CurrentPage)
                        {
                            Tracer.Info("Update Arguments Change Wizard Page");
                            m_CurrentPage = attribute.InnerText;
                            // Redrawing the page rebuilds its buttons enabled, which is how
                            // buttons disabled by an "Action:" entry come back.
                            GotoPage(m_CurrentPage);
                        }
                    }

                    attribute = xmlDoc.SelectSingleNode("xml/CurrentTool");
                    if (attribute != null)
                    {
                        labelCurrentToolValue.Text = attribute.InnerText;
                    }
                    attribute = xmlDoc.SelectSingleNode("xml/RequiredTool");
                    if (attribute != null)
                    {
                        labelRequiredToolValue.Text = attribute.InnerText;
                    }
               
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Matches page names without regard to case. An unknown name leaves the display unchanged,
        /// and in prompt mode m_Pages is empty, so nothing happens. If several pages share a name,
        /// each one is drawn in turn and the last wins.
        /// </summary>
        public void GotoPage(string _currentPage)
        {
            foreach (WizardPage page in m_Pages)
            {
                if (string.Compare(page.PageName, _currentPage, true) == 0)
                {
                    labelPageDescription.Text = page.PageCaption;
                    imageDiagram.Image = page.PageImage;

                    // Buttons run right to left in 100-pixel slots with 5-pixel gaps. With a
                    // 568-wide panel they start at 468, 363, 258 and so on, and the page's first
                    // button is the rightmost one.
                    int buttonXPosition = panelButtonArray.Width - 100;

                    // Load the buttons....
                    panelButtonArray.Controls.Clear();
                    labelStatus.Text = string.Empty;
                    // Clear also removes the status label, so it is added back, emptied, before
                    // the new buttons.
                    panelButtonArray.Controls.Add(labelStatus);
                    foreach (WizardButton button in page.Buttons)
                    {
                        Button btnWizard = new Button();
                        btnWizard.Text = button.Caption;
                        // The tag carries a freshly split action array, which OnWizardButtonClick
                        // reads back.
                        btnWizard.Tag = button.ActionList;
                        btnWizard.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        btnWizard.Size = new Size(100, 21);
                        btnWizard.Location = new Point(buttonXPosition, 5);
                        btnWizard.Click += new EventHandler(OnWizardButtonClick);
                        panelButtonArray.Controls.Add(btnWizard);
                        buttonXPosition -= 100;
                        buttonXPosition -= 5;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the clicked button's actions in list order. For "Status:Working|Action:Wake", the
        /// status shows "Working" and then the buttons are disabled and the event is raised with
        /// ActionRequired "Action:Wake".
        /// </summary>
        private void OnWizardButtonClick(object _sender, EventArgs _e)
        {
            if (typeof(Button).IsInstanceOfType(_sender))
            {
                Button btn = (Button)_sender;

                if (typeof(string[]).IsInstanceOfType(btn.Tag))
                {
                    foreach (string action in (string[])btn.Tag)
                    {
                        // Only the "Status:" prefix is matched without regard to case; the other
                        // prefixes must match exactly. Substring(7) drops the seven-character
                        // prefix.
                        if (action.StartsWith("Status:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            labelStatus.Text = action.Substring(7);
                            // Repaints at once, so the status is visible before any slower action
                            // later in the same list runs.
                            labelStatus.Update();
                        }
                        else if (action.StartsWith("Action:"))
                        {
                            // Disables every button in the row, so the user cannot start another
                            // action while the handler works; labelStatus is skipped by the type
                            // test.
                            foreach (Control _control in panelButtonArray.Controls)
                            {
                                if (typeof(Button).IsInstanceOfType(_control))
                                {
                                    ((Button)_control).Enabled = false;
                                }
                            }
                            m_ActionRequired = action;
                            if (QueryUserActionRequired != null)
                                QueryUserActionRequired(this, _e);
                        }
                        else if (action.StartsWith("Goto:"))
                        {
                            m_CurrentPage = action.Substring(5);
                            GotoPage(m_CurrentPage);
                        }
                        else
                        {
                            // Any other entry is taken as the user's answer: it is stored whole
                            // and the form is closed.
                            m_ButtonSelected = action;
                            this.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For prompt-mode buttons only. The reported value is the caption (the text before '='),
        /// and the form closes even if the sender is not a Button.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (typeof(Button).IsInstanceOfType(sender))
                {
                    Button button = (Button)sender;
                    m_ButtonSelected = button.Text;
                }

                this.Close();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
    }

    /// <summary>
    /// One wizard button: a caption plus a '|'-separated action string, which OnWizardButtonClick
    /// interprets entry by entry.
    /// </summary>
    class WizardButton
    {
        private string m_Caption;
        public string Caption
        {
            get { return m_Caption; }
            set { m_Caption = value; }
        }

        /// <summary>
        /// Builds a new array on each read. Empty entries are dropped, so "Status:A||Goto:B" gives
        /// two actions, and an empty Actions string gives none.
        /// </summary>
        public string[] ActionList
        {
            get
            {
                char[] _tokens = { '|' };
                return m_Actions.Split(_tokens, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private string m_Actions;
        public string Actions
        {
            get { return m_Actions; }
            set { m_Actions = value; }
        }

        public WizardButton(string _caption, string _actions)
        {
            m_Caption = _caption;
            m_Actions = _actions;
        }

        public WizardButton()
        {
            m_Caption = string.Empty;
            m_Actions = string.Empty;
        }
    }

    /// <summary>
    /// Holds one wizard page parsed from a single WizardPage element: its name, its caption, an
    /// optional image and its buttons in document order.
    /// </summary>
    class WizardPage
    {
        private string m_PageName;
        public string PageName
        {
            get { return m_PageName; }
            set { m_PageName = value; }
        }

        private string m_PageCaption;
        public string PageCaption
        {
            get { return m_PageCaption; }
            set { m_PageCaption = value; }
        }

        private Bitmap m_PageImage;
        public Bitmap PageImage
        {
            get { return m_PageImage; }
            set { m_PageImage = value; }
        }

        private List<WizardButton> m_Buttons = new List<WizardButton>();
        public List<WizardButton> Buttons
        {
            get { return m_Buttons; }
            set { m_Buttons = value; }
        }

        /// <summary>
        /// The fragment is wrapped in its own root so the lookups below can use the same "xml/"
        /// paths as QueryUser. The Name attribute, and each button's Text attribute, must be
        /// present: GetNamedItem returns null when they are absent, and reading InnerText then
        /// throws.
        /// </summary>
        public WizardPage(string xmlData)
        {
            xmlData = string.Format("<xml>{0}</xml>", xmlData);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlData);

            XmlNode attribute;
            XmlNode pageNode = xmlDoc.SelectSingleNode("xml/WizardPage");
            if (pageNode != null)
            {
                m_PageName = pageNode.Attributes.GetNamedItem("Name").InnerText;

                attribute = pageNode.SelectSingleNode("Caption");
                if (attribute != null)
                {
                    m_PageCaption = attribute.InnerText;
                }
                else
                {
                    // A page without a Caption element shows "Unknown" as its title.
                    m_PageCaption = "Unknown";
                }

                string imageData = string.Empty;
                attribute = pageNode.SelectSingleNode("Image");
                if (attribute != null)
                {
                    imageData = attribute.InnerText;
                    // A blank Image element leaves PageImage null, so GotoPage clears the picture
                    // box for that page.
                    if ((imageData != null) && (!string.IsNullOrEmpty(imageData.Trim())))
                    {
                        // There is a base64 data set available, attempt to extract the data and place it in
                        //  the picture box.
                        m_PageImage = ExtractFromBase64(imageData);

                    }
                }

                XmlNodeList buttonNodeList = pageNode.SelectNodes("Button");
                foreach (XmlNode buttomnode in buttonNodeList)
                {
                    WizardButton button = new WizardButton();
                    button.Caption = buttomnode.Attributes.GetNamedItem("Text").InnerText;
                    // The element text becomes the raw action string, later split by ActionList.
                    button.Actions = buttomnode.InnerText;
                    m_Buttons.Add(button);
                }
            }
        }

        /// <summary>
        /// Text that is not valid base64, or bytes that are not an image, throw here and reach the
        /// catch in the QueryUser constructor through the page constructor.
        /// </summary>
        private Bitmap ExtractFromBase64(string _imgData)
        {

            Bitmap retVal = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(_imgData)))
            {
                using (Image image = Image.FromStream(ms))
                {
                    // Copying into a new Bitmap keeps the result usable after the stream and the
                    // decoded image are disposed; an image loaded by Image.FromStream needs its
                    // stream open for its whole lifetime.
                    retVal = new Bitmap(image);
                }
            }

            return retVal;
        }

    }
}
