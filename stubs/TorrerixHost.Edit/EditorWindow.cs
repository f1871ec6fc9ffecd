// Stand-in for the Torrerix instrument-method editor window: the device views and their pages (or
// the wizard pages in order) on the left, the selected page on the right, the injector selection on
// top, and Save (editor) or Back/Next/Finish (wizard) below. Leaving a page raises its validation;
// a failed validation keeps the page and shows the message.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace TorrerixHost
{
    internal class EditorWindow : Form
    {
        private readonly EditorSession m_Session;
        private readonly string m_Screenshot;
        private readonly bool m_Wizard;
        private readonly TreeView m_Tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly Panel m_PageHost = new Panel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(8) };
        private readonly Label m_PageCaption = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DefaultFont.FontFamily, 11f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(8, 0, 0, 0) };
        private readonly Label m_Status = new Label { Dock = DockStyle.Bottom, Height = 36, ForeColor = Color.DarkRed, Padding = new Padding(8, 2, 8, 2) };
        private readonly ComboBox m_Injector = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private HostPage m_Current;
        private bool m_Changing;
        private FlowLayoutPanel m_Top;
        private readonly System.Collections.Generic.List<HostDetector> m_DetectorsShown = new System.Collections.Generic.List<HostDetector>();

        public EditorWindow(EditorSession session, string screenshot, bool wizard = false)
        {
            m_Session = session;
            m_Screenshot = screenshot;
            m_Wizard = wizard || session.EditMethod.Mode == EditMode.Wizard;
            Text = m_Wizard ? "Instrument Method Wizard" : "Instrument Method Editor";
            Size = new Size(760, 520);
            StartPosition = FormStartPosition.CenterScreen;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(6, 6, 6, 0) };
            top.Controls.Add(new Label { Text = "Selected injector:", AutoSize = true, Margin = new Padding(0, 6, 6, 0) });
            top.Controls.Add(m_Injector);
            m_Injector.Items.Add("(none)");
            foreach (var injector in session.System.Injectors.Injectors)
                m_Injector.Items.Add(injector.ToString());
            m_Injector.SelectedIndex = session.System.Injectors.Injectors.SelectedInjectorIndex + 1;
            m_Injector.SelectedIndexChanged += OnInjectorChanged;
            top.WrapContents = false;
            m_Top = top;
            AddDetectorBoxes();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            if (m_Wizard)
            {
                buttons.Controls.Add(Button("Cancel", (s, e) => Close()));
                buttons.Controls.Add(Button("Finish", (s, e) => Finish()));
                buttons.Controls.Add(Button("Next >", (s, e) => Move(+1)));
                buttons.Controls.Add(Button("< Back", (s, e) => Move(-1)));
            }
            else
            {
                buttons.Controls.Add(Button("Close", (s, e) => Close()));
                buttons.Controls.Add(Button("Save", (s, e) => Save()));
            }

            var right = new Panel { Dock = DockStyle.Fill };
            right.Controls.Add(m_PageHost);
            right.Controls.Add(m_PageCaption);
            Controls.Add(right);
            Controls.Add(m_Tree);
            Controls.Add(m_Status);
            Controls.Add(buttons);
            Controls.Add(top);

            FillTree();
            m_Tree.BeforeSelect += OnBeforeSelect;
        }

        /// <summary>One box per detector the plug-ins registered (also on page initialisation): the user selects the detectors the method uses.</summary>
        private void AddDetectorBoxes()
        {
            foreach (var detector in ((HostDetectorCollection)m_Session.System.DataAcquisition.Detectors).Created.Except(m_DetectorsShown).ToList())
            {
                var box = new CheckBox { Text = "Use detector " + detector.Symbol.Name, Checked = detector.Selected, AutoSize = true, Margin = new Padding(12, 4, 0, 0) };
                box.CheckedChanged += (s, e) => { detector.Selected = box.Checked; RefreshTree(); };
                m_Top.Controls.Add(box);
                m_DetectorsShown.Add(detector);
            }
        }

        private static Button Button(string text, EventHandler click)
        {
            var button = new Button { Text = text, Width = 90 };
            button.Click += click;
            return button;
        }

        private void FillTree()
        {
            m_Tree.Nodes.Clear();
            if (m_Wizard)
            {
                foreach (var page in m_Session.WizardPages)
                    m_Tree.Nodes.Add(new TreeNode(page.ToString()) { Tag = page });
            }
            else
            {
                foreach (var model in m_Session.DeviceModels)
                {
                    var deviceNode = m_Tree.Nodes.Add(model.DeviceName);
                    foreach (HostEditorDeviceView view in model.EditorDeviceViews.Cast<HostEditorDeviceView>().OrderBy(v => v.Order))
                        foreach (HostPage page in view.Pages.Cast<HostPage>().Where(p => p.Visible))
                            deviceNode.Nodes.Add(new TreeNode(page.Caption) { Tag = page });
                }
                m_Tree.ExpandAll();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            m_Session.OpenSession();
            var first = AllPageNodes().FirstOrDefault();
            if (first != null)
                m_Tree.SelectedNode = first;
            else
                m_Status.Text = "The plug-in shows no page (is its injector selected?).";
            if (m_Screenshot != null)
            {
                var timer = new Timer { Interval = 700 };
                timer.Tick += (s, a) => { timer.Stop(); TakeScreenshot(); };
                timer.Start();
            }
        }

        private void TakeScreenshot()
        {
            Application.DoEvents();
            using (var bitmap = new Bitmap(Width, Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.CopyFromScreen(Location, Point.Empty, Size);
                bitmap.Save(m_Screenshot, ImageFormat.Png);
            }
            Console.WriteLine("Screenshot saved to {0}.", m_Screenshot);
            Close();
        }

        private TreeNode[] AllPageNodes()
        {
            return m_Tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Where(n => n.Tag is HostPage).ToArray();
        }

        private void OnBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (m_Changing)
                return;
            var page = e.Node.Tag as HostPage;
            if (page == null || page == m_Current)
                return;
            if (!LeaveCurrent())
            {
                e.Cancel = true;
                return;
            }
            Show(page);
        }

        private bool LeaveCurrent(Ddk.PageEventContext? context = null)
        {
            if (m_Current == null)
                return true;
            string error = context.HasValue ? m_Session.LeavePage(m_Current, context.Value) : m_Session.LeavePage(m_Current);
            m_Status.Text = error ?? string.Empty;
            return error == null;
        }

        private bool ValidateCurrent()
        {
            string error = m_Current == null ? null : m_Session.ValidatePage(m_Current, Ddk.PageEventContext.UserValidation);
            m_Status.Text = error ?? string.Empty;
            return error == null;
        }

        private void Show(HostPage page)
        {
            m_Current = page;
            m_PageHost.Controls.Clear();
            m_PageCaption.Text = page.Caption;
            page.Control.Location = new Point(8, 8);
            // The editor initialises a page before it shows it (its Load event may use what Initialize set).
            page.Initialize();
            m_PageHost.Controls.Add(page.Control);
            m_Session.ShowPage(page);
            page.Control.Enabled = page.Enabled;
            AddDetectorBoxes();
        }

        private void Move(int step)
        {
            var nodes = AllPageNodes();
            int index = Array.FindIndex(nodes, n => n.Tag == m_Current) + step;
            if (index >= 0 && index < nodes.Length)
                m_Tree.SelectedNode = nodes[index];
        }

        private void Finish()
        {
            if (!LeaveCurrent())
                return;
            m_Session.CloseSession();
            Console.WriteLine("Wizard finished.");
            Save();
            Close();
        }

        private void Save()
        {
            // The editor validates the page for the user before it saves, then leaves it as on exit.
            if (!m_Wizard && (!ValidateCurrent() || !LeaveCurrent(Ddk.PageEventContext.ExitPage)))
                return;
            var result = m_Session.Save();
            m_Status.Text = string.Join(Environment.NewLine, result.Messages.Select(m => m.Severity + ": " + m.Message));
            Console.Write(m_Session.PrintMethod());
            if (!m_Wizard && m_Current != null)
                m_Session.ShowPage(m_Current);
        }

        private void OnInjectorChanged(object sender, EventArgs e)
        {
            m_Session.System.Injectors.Injectors.Select(m_Injector.SelectedIndex - 1, Ddk.DeviceSelectionChangeContext.UserSelection);
            RefreshTree();
        }

        /// <summary>Shows the pages visible now; the current page stays selected if it still shows.</summary>
        private void RefreshTree()
        {
            // A page its plug-in disabled (e.g. for a deselected detector) is shown greyed.
            if (m_Current != null)
                m_Current.Control.Enabled = m_Current.Enabled;
            m_Changing = true;
            try
            {
                FillTree();
                var node = AllPageNodes().FirstOrDefault(n => n.Tag == m_Current);
                if (node != null)
                    m_Tree.SelectedNode = node;
                else
                {
                    m_Current = null;
                    m_PageHost.Controls.Clear();
                    m_PageCaption.Text = string.Empty;
                }
            }
            finally
            {
                m_Changing = false;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A cancelled wizard closes the session without the finish events.
            if (m_Session.EditMethod.IsDeviceViewSessionOpen && m_Wizard)
                m_Session.EditMethod.SessionLeave();
            else if (m_Session.EditMethod.IsDeviceViewSessionOpen)
            {
                // Leaving the editor leaves its page with ExitPage.
                if (m_Current != null)
                    m_Session.LeavePage(m_Current, Ddk.PageEventContext.ExitPage);
                m_Session.CloseSession();
            }
            base.OnFormClosed(e);
        }
    }
}
