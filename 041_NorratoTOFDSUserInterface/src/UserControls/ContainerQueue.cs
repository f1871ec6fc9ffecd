/*
 * Hosts a captioned, scrollable list of queued items and turns user gestures into events, leaving
 * the host to change the actual data. The list holds caption/object pairs in m_buttonList.
 * Drag-drop, clipboard and context-menu actions are matched against two Types given to the
 * constructor: data counts as "containers" or "contained objects" when its first format name
 * equals one of their FullName values. The resulting copy, move, delete, start and selection
 * requests go out through the public events, each carrying the target item and the objects
 * involved. Right-clicks build a fresh menu each time and store the target in its Tag, which the
 * menu handlers read back. Moving a result to another project also needs SequencerProxy and
 * AllProjects to be set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.TracerUtils;
using System.Linq;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Host hook that converts or filters an object list before use. It receives dropped file names
    /// (a string[] passed as object[]), the item values being copied to the clipboard, and the
    /// single item being dragged, and its result replaces the input.
    /// </summary>
    public delegate object[] PreProcessObjectListDelegate(object[] arrObjects);

    /// <summary>
    /// Host hook that decides whether dropped files are acceptable; drag-enter uses it to allow the
    /// drop and drag-drop uses it again before converting the files.
    /// </summary>
    public delegate bool CheckFileFormatsDelegate(string[] arrFileNames);

    /// <summary>
    /// The control never edits its own list for copy, move, paste or delete; it raises the matching
    /// event with a ContainerEventArgs and expects the host to update Containers in response.
    /// </summary>
    public class ContainerQueue : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The first Type names the container data format, and its GetElementType() is used in the
        /// instance checks, so it is expected to be an array type; the second names the
        /// contained-object format. Any exception is logged through Tracer and swallowed, so the
        /// constructor always returns.
        /// </summary>
        public ContainerQueue(Type typeObjContainerTypeName, Type typeObjContainerObjTypeName)
        {
            try {
            InitializeComponent();

            // The image list is registered with components, so Dispose releases it together with
            // the designer menus.
            m_imageList = new ImageList(this.components);
            m_imageList.TransparentColor = System.Drawing.Color.Magenta;

            m_typeObjContainer = typeObjContainerTypeName;
            m_typeObjContainerObj = typeObjContainerObjTypeName;

            // Allow drag-drop
            try {
                this.AllowDrop = true;
                }
            catch (Exception) {
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Paint OnPaint event
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            // Draws into an off-screen bitmap the size of the client area: a 25-pixel black header
            // band, the Caption in white at (3,5) with FontHeading, then base painting. The
            // finished bitmap is copied to the screen in one call.
            try {
            Rectangle rectFrame = this.ClientRectangle;
            // The one-pixel reduction applies only to the size check below; a client 1 pixel high
            // becomes 0 and returns without drawing, which also keeps the Bitmap constructor from
            // getting a zero size.
            rectFrame.Height -= 1;

            if (rectFrame.Width <= 0 || rectFrame.Height <= 0)
                return;

            // Create double buffer for drawing

            Bitmap dbuffer = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);

            using (Graphics graph = Graphics.FromImage(dbuffer)) {
                // The substitute PaintEventArgs sends base.OnPaint, and so any Paint event
                // subscribers, to the bitmap instead of the screen.
                PaintEventArgs tmpPE = new PaintEventArgs(graph, pe.ClipRectangle);

                tmpPE.Graphics.FillRectangle(System.Drawing.Brushes.Black, new Rectangle(0, 0, this.ClientRectangle.Width, 25));

                SizeF szHeading = tmpPE.Graphics.MeasureString(this.Caption, this.FontHeading);
                Rectangle rectGroup = this.ClientRectangle;
                PointF ptHeader = new PointF(rectGroup.Left + 3, 5);
                tmpPE.Graphics.DrawString(this.Caption, this.FontHeading, System.Drawing.Brushes.White, ptHeader);

                base.OnPaint(tmpPE);
                }

            pe.Graphics.DrawImage(dbuffer, this.ClientRectangle.Location);
            dbuffer.Dispose();
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Handles drops on the control's own area rather than on an item. Only the first format
        /// reported by the data object is compared. When the source allows exactly Copy or exactly
        /// Move the action runs at once; otherwise a popup lets the user choose.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            try {
            string[] arrFormats = drgevent.Data.GetFormats();
            if (((arrFormats[0] == m_typeObjContainer.FullName) || (arrFormats[0] == m_typeObjContainerObj.FullName)) &&
                ((drgevent.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)) {
                // The throwaway MenuItem only carries the drag arguments in its Tag, so the same
                // handlers serve both direct calls and popup clicks.
                MenuItem tmp = new MenuItem("Placeholder");
                tmp.Tag = drgevent;

                if (drgevent.AllowedEffect == DragDropEffects.Copy) {
                    OnContextMenuCopy(tmp, null);
                    // After a direct copy the parent form is activated, bringing it to the front.
                    this.ParentForm.Activate();
                    }
                else if (drgevent.AllowedEffect == DragDropEffects.Move) {
                    OnContextMenuMove(tmp, null);
                    }
                else {
                    // Let the user choose between copy and move
                    ContextMenu menu = new ContextMenu();

                    MenuItem menuItem = new MenuItem("Copy here");
                    menuItem.Tag = drgevent;
                    menuItem.Click += new EventHandler(this.OnContextMenuCopy);
                    if ((drgevent.AllowedEffect & DragDropEffects.Copy) == 0)
                        menuItem.Enabled = false;

                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("Move here");
                    menuItem.Tag = drgevent;
                    menuItem.Click += new EventHandler(this.OnContextMenuMove);
                    if ((drgevent.AllowedEffect & DragDropEffects.Move) == 0)
                        menuItem.Enabled = false;

                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("-");
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("Cancel");
                    menu.MenuItems.Add(menuItem);

                    // The drop point arrives in screen coordinates and is converted for the popup;
                    // the copy or move happens later, when the user clicks an item, and "Cancel"
                    // has no handler so it just closes the menu.
                    menu.Show(this, this.PointToClient(new Point(drgevent.X, drgevent.Y)));
                    }
                }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
                if ((PreProcessObjectList != null) && (CheckFileFormats != null)) {
                    if (CheckFileFormats((string[]) drgevent.Data.GetData(DataFormats.FileDrop))) {
                        // Files have been drop on us we need to process them
                        object[] arrObjects = PreProcessObjectList((string[]) drgevent.Data.GetData(DataFormats.FileDrop));

                        if ((arrObjects != null) && (arrObjects.Length > 0)) {
                            DataObject doData = new DataObject(arrObjects);
                            DragEventArgs drgeventNew = new DragEventArgs(doData, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect, drgevent.Effect);
                            MenuItem tmp = new MenuItem("Placeholder");
                            tmp.Tag = drgeventNew;
                            OnContextMenuCopy(tmp, null);
                            }
                        }
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// This event is generated when someone has dragged a acceptable object over us.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // Reusing the enter logic recalculates the effect on every drag move, so pressing or
            // releasing the right button mid-drag changes the allowed effect. Because OnDragEnter
            // calls base.OnDragEnter, DragEnter subscribers are also notified on each move.
            try {
            OnDragEnter(drgevent);
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            try {
            string[] arrFormats = drgevent.Data.GetFormats();
            // Key state bit 2 is the right mouse button
            if (arrFormats[0] == m_typeObjContainer.FullName) {
                // Move is offered only when a MoveContainers handler exists. Copy is added only
                // for a right-button drag with a CopyContainers handler. For example, a left drag
                // with both handlers gives Move; a right drag gives Move|Copy; with no handlers
                // the result is None and the drop is refused.
                drgevent.Effect = ((MoveContainers != null)?DragDropEffects.Move:DragDropEffects.None) |
                    ((((drgevent.KeyState & 2) > 0) && (CopyContainers != null))?DragDropEffects.Copy:DragDropEffects.None);
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                drgevent.Effect = ((MoveContainedObjects != null)?DragDropEffects.Move:DragDropEffects.None) |
                    ((((drgevent.KeyState & 2) > 0) && (CopyContainedObjects != null))?DragDropEffects.Copy:DragDropEffects.None);
                }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
                // For file drops the effect is set only when the files pass CheckFileFormats;
                // otherwise this method leaves Effect as it was.
                if (CheckFileFormats != null) {
                    if (CheckFileFormats((string[]) drgevent.Data.GetData(DataFormats.FileDrop))) {
                        drgevent.Effect = DragDropEffects.All;
                        }
                    }
                }
            else {
                drgevent.Effect = DragDropEffects.None;
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }

            // The base call sits outside the try block, so the DragEnter event is still raised
            // after an exception has been logged.
            base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// Right-click handler for both the control and the list background. Host items from
        /// PreProcessContextMenu come first, then a separator, then the shared designer
        /// Cut/Copy/Paste items, then Cancel. Their Enabled state is refreshed here on every click.
        /// </summary>
        private void OnMouseButtonDownEvent(object sender, MouseEventArgs args)
        {
            try {
            if (args.Button == MouseButtons.Right) {
                ContextMenuStrip menu = new ContextMenuStrip();
                if (PreProcessContextMenu != null)
                    PreProcessContextMenu(this, menu);

                if (menu.Items.Count > 0)
                    menu.Items.Add(new ToolStripSeparator());

                menu.Items.AddRange(new ToolStripItem[] { this.cutToolStripMenuItem,
                    this.copyToolStripMenuItem, this.pasteToolStripMenuItem});
                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem menuItem = new ToolStripMenuItem("Cancel");
                menu.Items.Add(menuItem);
                int nCount = m_buttonList.Items.Length;
                // ReadOnly blocks cut and paste but not copy. Cut and copy need at least one item.
                // Paste needs either clipboard format to be present.
                cutToolStripMenuItem.Enabled = (!ReadOnly && (nCount > 0));
                copyToolStripMenuItem.Enabled = (nCount > 0);
                pasteToolStripMenuItem.Enabled = !ReadOnly &&
                    (Clipboard.ContainsData(m_typeObjContainer.FullName) || Clipboard.ContainsData(m_typeObjContainerObj.FullName));

                // Store  which item we clicked on so that the context menus can act on it.
                if (sender == this) {
                    // A click on the control above the list targets the first visible item, or the
                    // control itself when the list shows nothing. A click on the control below
                    // that line, or a list click with no item after the point, targets the control
                    // itself. The menu handlers read this Tag.
                    if (args.Y < m_buttonList.Top)
                        menu.Tag = (m_buttonList.FirstVisibleItem == null)?this:m_buttonList.FirstVisibleItem;
                    else
                        menu.Tag = this;
                    }
                else {
                    menu.Tag = m_buttonList.ItemAfter(args.Location);
                    if (menu.Tag == null)
                        menu.Tag = this;
                    }
                // Assigning the strip as ContextMenuStrip makes the framework show it when the
                // right-click completes, so it must be ready during mouse-down.
                this.ContextMenuStrip = menu;
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// When the menu target is the control itself, Start receives every item value in list
        /// order and is skipped for an empty list. Otherwise the target is cast to Control and only
        /// its Tag object is started.
        /// </summary>
        private void OnMenuItemRunClick(object sender, EventArgs args)
        {
            try {
            // Get the container that was selected
            if (Start != null) {
                ContextMenuStrip menu = (ContextMenuStrip) ((ToolStripMenuItem) sender).Owner;

                if (menu.Tag is ContainerQueue) {
                    KeyValuePair<string, object>[] arrItems = m_buttonList.Items;
                    if (arrItems.Length > 0) {
                        List<object> arrTmp = new List<object>();
                        foreach (KeyValuePair<string, object> kvPair in arrItems)
                            arrTmp.Add(kvPair.Value);

                        Start(this, new ContainerEventArgs(null, false, arrTmp.ToArray()));
                        }
                    }
                else
                    Start(this, new ContainerEventArgs(null, false, new object[] { ((Control) menu.Tag).Tag }));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Forwards the click's EventArgs unchanged to Stop subscribers.
        /// </summary>
        private void OnMenuItemStopClick(object sender, EventArgs args)
        {
            try {
            if (Stop != null) {
                Stop(this, args);
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Raises Pause when Paused is currently true and Resume otherwise. The Paused flag itself
        /// is not changed here; it changes only through the property setter.
        /// </summary>
        private void OnMenuItemPauseResumeClick(object sender, EventArgs args)
        {
            try {
            if (this.Paused) {
                if (Pause != null) {
                    Pause(this, args);
                    }
                }
            else {
                if (Resume != null) {
                    Resume(this, args);
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Write-only. Replaces the image stored under "Running", and null just removes it. The
        /// image is drawn only on the first list item in the Active view.
        /// </summary>
        public System.Drawing.Image RunningImage
        {
            set
            {
                if (m_imageList.Images.ContainsKey("Running"))
                    m_imageList.Images.RemoveByKey("Running");

                if (value != null)
                    m_imageList.Images.Add("Running", value);
            }
        }

        /// <summary>
        /// Same replace-or-remove rule as RunningImage, for the "Paused" key.
        /// </summary>
        public System.Drawing.Image PausedImage
        {
            set
            {
                if (m_imageList.Images.ContainsKey("Paused"))
                    m_imageList.Images.RemoveByKey("Paused");

                if (value != null)
                    m_imageList.Images.Add("Paused", value);
            }
        }

        /// <summary>
        /// Sets absolute positions for the three layouts. All shows the Pending/Active toggle and
        /// puts the separator at y=59. Pending and Active hide the toggle, put the separator at
        /// y=29 and force the matching radio button on. The list always starts 5 px below the
        /// separator and ends 3 px above the bottom. With height 220, All gives top 64 and height
        /// 153, and Pending gives top 34 and height 183.
        /// </summary>
        public ContainerQueueStyle QueueStyle
        {
            get {return m_cqsContainerQueueStyle;}
            set {
                m_cqsContainerQueueStyle = value;
                switch (m_cqsContainerQueueStyle) {
                    case ContainerQueueStyle.All:
                        labelSep.Location = new Point(3, 59);
                        tableLayoutPanelQueueStyle.Visible = true;
                        m_buttonList.Location = new Point(3, labelSep.Top + 5);
                        m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
                        break;

                    case ContainerQueueStyle.Pending:
                        labelSep.Location = new Point(3, 29);
                        tableLayoutPanelQueueStyle.Visible = false;
                        m_buttonList.Location = new Point(3, labelSep.Top + 5);
                        m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
                        // Checking a radio button fires its CheckedChanged handler, which calls
                        // OnClick, so the host's Click handlers run as part of this setter.
                        radioButtonViewPending.Checked = true;
                        break;

                    case ContainerQueueStyle.Active:
                        labelSep.Location = new Point(3, 29);
                        tableLayoutPanelQueueStyle.Visible = false;
                        m_buttonList.Location = new Point(3, labelSep.Top + 5);
                        m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
                        radioButtonViewActive.Checked = true;
                        break;

                    }
                }
        }

        /// <summary>
        /// All lets the user switch between the Pending and Active views; Pending and Active each
        /// fix one view and hide the switch.
        /// </summary>
        public enum ContainerQueueStyle
        {
            All,
            Pending,
            Active
            }


        /// <summary>
        /// Both radio buttons share the table layout panel, so checking one clears the other;
        /// setting this false does not check Pending.
        /// </summary>
        public bool ActiveDisplayed
        {
            get {return radioButtonViewActive.Checked;}
            set {radioButtonViewActive.Checked = value;}
        }

        public bool PendingDisplayed
        {
            get {return radioButtonViewPending.Checked;}
            set {radioButtonViewPending.Checked = value;}
        }

        public string Caption
        {
            get {return m_sCaption;}
            set {
                m_sCaption = value;
                // Repaints the top 37 px, including child controls, so the new caption appears in
                // the header band.
                this.Invalidate(new System.Drawing.Rectangle(0, 0, this.ClientRectangle.Width, 37), true);
                }
        }

        public Color BorderColour {get; set;}

        public bool IsOpen
        {
            get {return m_bOpen;}
            set {m_bOpen = value;}
        }

        /// <summary>
        /// Items must be set through this setter for the status icon to be reapplied.
        /// </summary>
        public KeyValuePair<string, object>[] Containers
        {
            get {return m_buttonList.Items;}
            set
            {
                try {
                // Layout is suspended while items and icons change, and resumed with a layout pass
                // at the end.
                m_buttonList.SuspendLayout();
                m_buttonList.Items = value;
                // Clears the first item's icon, then in the Active view restores Paused or
                // Running, with Paused checked first here.
                m_buttonList.SetItemImage(0, null, "");
                if (radioButtonViewActive.Checked) {
                    if (m_bPaused && m_imageList.Images.ContainsKey("Paused"))
                        m_buttonList.SetItemImage(0, m_imageList, "Paused");
                    else if (m_bRunning && m_imageList.Images.ContainsKey("Running"))
                        m_buttonList.SetItemImage(0, m_imageList, "Running");
                    }

                // Resetting the flags does not remove the icon just set. For example, with
                // paused=true, Running=false re-applies "Paused", and then Paused=false matches
                // neither branch, so the first item keeps the paused icon while both flags read
                // false.
                this.Running = false;
                this.Paused = false;

                m_buttonList.ResumeLayout(true);
                }
                catch(Exception exc) {
                    Tracer.Exception( exc);
                    }
            }
        }

        public bool Running
        {
            get {return m_bRunning;}
            // Running takes priority over Paused. Clearing both flags leaves whatever icon is
            // already shown, because neither branch matches.
            set {
                m_bRunning = value;
                if (radioButtonViewActive.Checked) {
                    if (m_bRunning && m_imageList.Images.ContainsKey("Running"))
                        m_buttonList.SetItemImage(0, m_imageList, "Running");
                    else if (m_bPaused && m_imageList.Images.ContainsKey("Paused"))
                        m_buttonList.SetItemImage(0, m_imageList, "Paused");
                    }
                }
        }

        public bool Paused
        {
            get {return m_bPaused;}
            // Same priority rule as Running: the running icon wins while both flags are set.
            set {
                m_bPaused = value;
                if (radioButtonViewActive.Checked) {
                    if (m_bRunning && m_imageList.Images.ContainsKey("Running"))
                        m_buttonList.SetItemImage(0, m_imageList, "Running");
                    else if (m_bPaused && m_imageList.Images.ContainsKey("Paused"))
                        m_buttonList.SetItemImage(0, m_imageList, "Paused");
                    }
                }
        }

        /// <summary>
        /// Disables Cut and Paste in both the list menu and the item menu; Copy stays available.
        /// </summary>
        public bool ReadOnly {get; set;}

        public string SelectedContainer
        {
            // Caption text of the item the list reports as selected.
            get {return m_buttonList.SelectedItemCaption;}
        }

        public object AutoSelectedContainer
        {
            set {m_buttonList.AutoSelectedItem = value;}
        }

        public Font FontHeading
        {
            // With no font assigned, a bold version of the control font is created on each read.
            get
            {
                if (m_fontHeading == null)
                    return new Font(this.Font, FontStyle.Bold);

                return m_fontHeading;
            }
            set {m_fontHeading = value;}
        }

        public Color ColourHeading {get; set;}

        /// <summary>
        /// The control takes ownership of the strip. The new strip goes where the current one sits,
        /// or at the separator's top when none is shown. A strip with items is added, and the
        /// separator and list move down by its height plus 3 only if no strip was shown before; an
        /// empty strip removes the current one and moves them back up. In both cases the previous
        /// strip and its item images are disposed. value must not be null.
        /// </summary>
        public ToolStrip ToolStrip
        {
            get {return m_toolStrip;}
            set {
                this.SuspendLayout();
                int nTop = this.labelSep.Top;
                if (this.Controls.Contains(m_toolStrip))
                    nTop = m_toolStrip.Top;

                if (value.Items.Count > 0) {
                    value.BackColor = Color.Transparent;
                    value.Location = new System.Drawing.Point(5, nTop);
                    value.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    value.Tag = this;
                    if (!this.Controls.Contains(m_toolStrip)) {
                        // no tool strip was shown yet, so the separator and the list
                        // have to move down to make room for it
                        this.labelSep.Location = new Point(this.labelSep.Left, this.labelSep.Top + value.Height + 3);
                        m_buttonList.Location = new Point(3, this.labelSep.Top + 5);
                        m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
                        }

                    this.Controls.Add(value);
                    if (this.Controls.Contains(m_toolStrip))
                        this.Controls.Remove(m_toolStrip);
                    }
                else {
                    // if it's in the control list then we need to adjust positions
                    if (this.Controls.Contains(m_toolStrip)) {
                        this.labelSep.Location = new Point(this.labelSep.Left, this.labelSep.Top - (m_toolStrip.Height + 3));
                        m_buttonList.Location = new Point(3, this.labelSep.Top + 5);
                        m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
                        this.Controls.Remove(m_toolStrip);
                        }
                    }
                // Runs for an empty value too, so the old strip is disposed even though the new
                // one is never shown.
                if (m_toolStrip != null) {
                    foreach (ToolStripItem tbItem in m_toolStrip.Items) {
                        if (tbItem.Image != null) {
                            tbItem.Image.Dispose();
                            tbItem.Image = null;
                            }
                        }
                    m_toolStrip.Dispose();
                    }

                m_toolStrip = value;

                this.ResumeLayout(true);
                }
        }

        /// <summary>
        /// Key is the project name and Value its path, as read by MenuItemClickHandler. Also drives
        /// DoesProjectNameExist and the move submenu entries.
        /// </summary>
        public KeyValuePair<string, string>[] AllProjects
        {
            get {return m_arrAllProjects;}
            set {m_arrAllProjects = value;}
        }

        /// <summary>
        /// Supplies ProjectSequences, MoveResult and FireResultListChanged for moving a result to
        /// another project; it must be set before that menu is used.
        /// </summary>
        public TOFDSSequencer SequencerProxy
        {
            get {return m_sequencerProxy;}
            set {m_sequencerProxy = value;}
        }

        /// <summary>
        /// Button text of the item last pressed with the mouse, set in OnContainerMouseDown.
        /// </summary>
        public string UserSelectedResult
        {
            get {return m_sUserSelectedResult;}
        }

        /// <summary>
        /// Off by default. When true, the item menu gains a "Move To Project" submenu, but only if
        /// Caption matches a project name in AllProjects.
        /// </summary>
        public bool AllowMoveItem
        {
            get {return m_bAllowMoveItem;}
            set {m_bAllowMoveItem = value;}
        }

        /// <summary>
        /// Requests sent to the host; handlers perform the change. ContainerSelected receives the
        /// item object, and the Copy, Move, Delete and Start events carry the target and payload in
        /// ContainerEventArgs.
        /// </summary>
        public event ContainerSelectedEventHandler ContainerSelected;
        public event ContainerEventHandler CopyContainers;
        public event ContainerEventHandler CopyContainedObjects;
        public event ContainerEventHandler MoveContainers;
        public event ContainerEventHandler MoveContainedObjects;
        public event ContainerEventHandler DeleteContainers;
        public event EventHandler NewContainer;
        public event EventHandler Stop;
        public event ContainerEventHandler Start;
        public event EventHandler Pause;
        public event EventHandler Resume;
        public event PreProcessContextMenuHandler PreProcessContextMenu;

        #region Event Handlers

        private void OnContainerSelected(object sender, EventArgs e)
        {
            try {
            // Passes on only senders that are instances of the container type or of its element
            // type; the element-type check needs m_typeObjContainer to be an array type.
            if ((ContainerSelected != null) && ((m_typeObjContainer.IsInstanceOfType(sender)) || ((m_typeObjContainer.GetElementType().IsInstanceOfType(sender))))) {
                ContainerSelected(this, sender);
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnContextMenuNewClicked(object sender, EventArgs e)
        {
            try {
            if (NewContainer != null)
                NewContainer(this, e);
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// The drop point is mapped into list coordinates and ItemAfter picks the insertion target;
        /// with an empty list the target stays null. The payload is read under the first data
        /// format and cast to object[]. These control-level handlers pass true as the second
        /// ContainerEventArgs argument, while the item-level handlers pass false.
        /// </summary>
        private void OnContextMenuCopy(object sender, EventArgs args)
        {
            try {
            // Get the position that was clicked and find the item that it is relevant for
            DragEventArgs drgevent = (DragEventArgs) ((MenuItem) sender).Tag;

            object objInsertAfter = null;

            if (m_buttonList.Items.Length > 0) {
                Point pnt	= m_buttonList.PointToClient(new Point(drgevent.X, drgevent.Y));

                objInsertAfter = m_buttonList.ItemAfter(pnt);
                }

            string[] arrFormats = drgevent.Data.GetFormats();

            if (arrFormats[0] == m_typeObjContainer.FullName) {
                if (CopyContainers != null)
                    CopyContainers(this, new ContainerEventArgs(objInsertAfter, true, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                if (CopyContainedObjects != null)
                    CopyContainedObjects(this, new ContainerEventArgs(objInsertAfter, true, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Mirror of OnContextMenuCopy that raises the Move events instead of the Copy events.
        /// </summary>
        private void OnContextMenuMove(object sender, EventArgs args)
        {
            try {
            // Get the position that was clicked and find the item that it is relevant for
            DragEventArgs drgevent = (DragEventArgs) ((MenuItem) sender).Tag;

            object objInsertAfter = null;

            if (m_buttonList.Items.Length > 0) {
                Point pnt	= m_buttonList.PointToClient(new Point(drgevent.X, drgevent.Y));
                objInsertAfter = m_buttonList.ItemAfter(pnt);
                }

            string[] arrFormats = drgevent.Data.GetFormats();

            if (arrFormats[0] == m_typeObjContainer.FullName) {
                if (MoveContainers != null)
                    MoveContainers(this, new ContainerEventArgs(objInsertAfter, true, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                if (MoveContainedObjects != null)
                    MoveContainedObjects(this, new ContainerEventArgs(objInsertAfter, true, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Cut applies to the whole list: it copies every item, then raises DeleteContainers once
        /// per item by pointing the menu Tag at each value in turn. ToArray iterates a separate
        /// array, so handlers that replace the list during deletion do not disturb the loop.
        /// </summary>
        private void OnContextMenuCutClicked(object sender, EventArgs e)
        {
            try {
            OnContextMenuCopyClicked(sender, e);
            foreach (KeyValuePair<string, object> kvItem in m_buttonList.Items.ToArray()) {
                ((ToolStripMenuItem) sender).Owner.Tag = kvItem.Value;
                OnContextMenuDeleteSeqClicked(sender, e);
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Copies all item values, after PreProcessObjectList, to the clipboard. The custom format
        /// is named after the runtime type of the resulting array, so paste finds it only when that
        /// name equals one of the two constructor Types.
        /// </summary>
        private void OnContextMenuCopyClicked(object sender, EventArgs e)
        {
            try {
            KeyValuePair<string, object>[] arrContainers = m_buttonList.Items;
            object[] arrObjects = new object[arrContainers.Length];
            for (int i = 0; i < arrContainers.Length; i++)
                arrObjects[i] = arrContainers[i].Value;

            if (PreProcessObjectList != null)
                arrObjects = PreProcessObjectList(arrObjects);

            if (arrObjects.Length > 0) {
                NativeClipboard.Empty();
                NativeClipboard.SetData(arrObjects.GetType().FullName, arrObjects);

                MethodInfo miMethod;
                // ToRTFString is looked up on the first object's type and invoked on every object,
                // so all objects must share that type. Each later document is merged into the
                // running one: the last '}' of the result is cut off, and the text after the
                // second-to-last '}' of the next document is appended. For example, "{\rtf1{\f}A}"
                // plus "{\rtf1{\f}B}" gives "{\rtf1{\f}AB}".
                if ((miMethod = arrObjects[0].GetType().GetMethod("ToRTFString")) != null) {
                    string result = (string) miMethod.Invoke(arrObjects[0], null);
                    for (int i = 1; i < arrObjects.Length; i++) {
                        result = result.Substring(0, result.LastIndexOf('}'));
                        string sRTF = (string) miMethod.Invoke(arrObjects[i], null);
                        result = result + sRTF.Substring(sRTF.LastIndexOf('}', sRTF.LastIndexOf('}') - 1) + 1);
                        }

                    NativeClipboard.SetData(System.Windows.Forms.DataFormats.Rtf, result);
                    }

                // Plain text is the ToString of each object joined with no separator.
                string str = "";
                for (int i = 0; i < arrObjects.Length; i++)
                    str += arrObjects[i].ToString();

                NativeClipboard.SetData(System.Windows.Forms.DataFormats.UnicodeText, str);
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// The contained-object format is checked first, so it wins when both formats are on the
        /// clipboard. The data must come back as a MemoryStream with a BinaryFormatter payload that
        /// deserializes to object[]. The target is set only when the sender itself is an instance
        /// of the container element type.
        /// </summary>
        private void OnContextMenuPasteClicked(object sender, EventArgs e)
        {
            try {
            object objInsertAfter = null;

            if (m_typeObjContainer.GetElementType().IsInstanceOfType(sender))
                objInsertAfter = sender;

            if (Clipboard.ContainsData(m_typeObjContainerObj.FullName)) {
                object objContainer = Clipboard.GetData(m_typeObjContainerObj.FullName);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                objContainer = bf.Deserialize((MemoryStream) objContainer);

                if (CopyContainedObjects != null)
                    CopyContainedObjects(this, new ContainerEventArgs(objInsertAfter, true, (object[]) objContainer));
                }
            else if (Clipboard.ContainsData(m_typeObjContainer.FullName)) {
                object objContainer = Clipboard.GetData(m_typeObjContainer.FullName);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                objContainer = bf.Deserialize((MemoryStream) objContainer);

                if (CopyContainers != null)
                    CopyContainers(this, new ContainerEventArgs(objInsertAfter, true, (object[]) objContainer));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }


        /// <summary>
        /// Single-item cut: copies the menu target, then raises DeleteContainers for that same
        /// target.
        /// </summary>
        private void OnContextMenuCutSeqClicked(object sender, EventArgs e)
        {
            try {
            OnContextMenuCopySeqClicked(sender, e);
            OnContextMenuDeleteSeqClicked(sender, e);
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Copies only the item stored in the menu Tag, and only when it is an instance of the
        /// container element type; clicks on the control itself copy nothing. The clipboard formats
        /// are the same as for list copy, with RTF from the single object.
        /// </summary>
        private void OnContextMenuCopySeqClicked(object sender, EventArgs e)
        {
            try {
            Object[] arrObjects = new Object[1];

            ToolStrip menu = ((ToolStripMenuItem) sender).Owner;

            object objToCopy = menu.Tag;

            if ((objToCopy != null) && m_typeObjContainer.GetElementType().IsInstanceOfType(objToCopy)) {
                arrObjects[0] = objToCopy;

                if (PreProcessObjectList != null)
                    arrObjects = PreProcessObjectList(arrObjects);

                if (arrObjects.Length > 0) {
                    NativeClipboard.Empty();
                    NativeClipboard.SetData(arrObjects.GetType().FullName, arrObjects);

                    MethodInfo miMethod;
                    if ((miMethod = arrObjects[0].GetType().GetMethod("ToRTFString")) != null)
                        NativeClipboard.SetData(System.Windows.Forms.DataFormats.Rtf, (string) miMethod.Invoke(arrObjects[0], null));

                    NativeClipboard.SetData(System.Windows.Forms.DataFormats.UnicodeText, arrObjects[0].ToString());
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Pastes relative to the right-clicked item, which becomes the target in
        /// ContainerEventArgs with false as the flag; as with list paste, contained objects are
        /// checked before containers.
        /// </summary>
        private void OnContextMenuPasteSeqClicked(object sender, EventArgs e)
        {
            try {
            ToolStrip menu = ((ToolStripMenuItem) sender).Owner;

            object objToPaste = menu.Tag;

            if ((objToPaste != null) && m_typeObjContainer.GetElementType().IsInstanceOfType(objToPaste)) {
                if (Clipboard.ContainsData(m_typeObjContainerObj.FullName)) {
                    object objContainer = Clipboard.GetData(m_typeObjContainerObj.FullName);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    objContainer = bf.Deserialize((MemoryStream) objContainer);

                    if (CopyContainedObjects != null)
                        CopyContainedObjects(this, new ContainerEventArgs(objToPaste, false, (object[]) objContainer));
                    }
                else if (Clipboard.ContainsData(m_typeObjContainer.FullName)) {
                    object objContainer = Clipboard.GetData(m_typeObjContainer.FullName);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    objContainer = bf.Deserialize((MemoryStream) objContainer);

                    if (CopyContainers != null)
                        CopyContainers(this, new ContainerEventArgs(objToPaste, false, (object[]) objContainer));
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// The target is whatever the menu Tag holds, which can be the ContainerQueue itself when
        /// the menu was opened on empty space.
        /// </summary>
        private void OnContextMenuDeleteSeqClicked(object sender, EventArgs e)
        {
            try {
            if (DeleteContainers != null) {
                ToolStrip menu = ((ToolStripMenuItem) sender).Owner;

                object objToDelete = menu.Tag;
                DeleteContainers(this, new ContainerEventArgs(objToDelete, false, null));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Records the pressed item and the time so OnContainerButtonMouseMove can tell a
        /// press-and-hold drag from a click. It also keeps the button text as UserSelectedResult.
        /// The sender must be a ButtonBase.
        /// </summary>
        protected void OnContainerMouseDown(object sender, MouseEventArgs e)
        {
            try {
                m_objMouseDownObj = sender;
                m_dtMouseDownTime = DateTime.Now;

                ButtonBase cbxSender = (ButtonBase)sender;
                m_sUserSelectedResult = cbxSender.Text;
                
                    // On a right press a per-item menu is built: host items, the Seq
                    // Cut/Copy/Paste items, an optional move submenu, then Cancel. Its Tag is the
                    // item object.
                    if (e.Button == MouseButtons.Right) {
                        ContextMenuStrip menu = new ContextMenuStrip();
                        if (PreProcessContextMenu != null)
                            PreProcessContextMenu(sender, menu);

                        if (menu.Items.Count > 0)
                            menu.Items.Add(new ToolStripSeparator());

                        menu.Items.AddRange(new ToolStripItem[] { this.cutToolStripMenuItemSeq,
                        this.copyToolStripMenuItemSeq, this.pasteToolStripMenuItemSeq});
                        

                        string tmp = Caption;


                        // Caption is treated as the current project's name. DoesProjectNameExist
                        // returns false when AllProjects is null, so the submenu appears only when
                        // moving is allowed and the caption names a known project.
                        if ((m_bAllowMoveItem && DoesProjectNameExist(tmp))) {
                             
                                menu.Items.Add(new ToolStripSeparator());

                                // The same designer submenu is reused for every item, so entries
                                // from the previous right-click are cleared first.
                                moveProjectToolStripMenuItemSeq.DropDownItems.Clear();                          

                                if (m_arrAllProjects != null)
                                {
                                    foreach (KeyValuePair<string, string> kvPairProject in m_arrAllProjects)
                                    {
                                        //don't show current project
                                        if (kvPairProject.Key != tmp)
                                        {
                                            // Every project except the current one becomes an
                                            // entry, and each entry's click goes to
                                            // MenuItemClickHandler.
                                            ToolStripMenuItem tsmItem = new ToolStripMenuItem(kvPairProject.Key, null, MenuItemClickHandler);
                                            moveProjectToolStripMenuItemSeq.DropDownItems.Add(tsmItem);
                                        }
                                    }
                                    moveProjectToolStripMenuItemSeq.Enabled = true;
                                }
                                else
                                {
                                    moveProjectToolStripMenuItemSeq.Enabled = false;
                                }

                                menu.Items.Add(moveProjectToolStripMenuItemSeq);
                        }

                    menu.Items.Add(new ToolStripSeparator());


                    ToolStripMenuItem menuItem = new ToolStripMenuItem("Cancel");
                    menu.Items.Add(menuItem);
                    // Same enable rules as the list menu: Cut needs write access and items, Copy
                    // needs items, Paste needs write access and a matching clipboard format.
                    int nCount = m_buttonList.Items.Length;
                    this.cutToolStripMenuItemSeq.Enabled = (!ReadOnly && (nCount > 0));
                    this.copyToolStripMenuItemSeq.Enabled = (nCount > 0);
                    this.pasteToolStripMenuItemSeq.Enabled = !ReadOnly &&
                        (Clipboard.ContainsData(m_typeObjContainer.FullName) || Clipboard.ContainsData(m_typeObjContainerObj.FullName));

                    // Attaching the menu to the pressed button makes it appear on that button when
                    // the right-click completes.
                    menu.Tag = ((Control) sender).Tag;
                    ((Control) sender).ContextMenuStrip = menu;


                    }
                }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        /// <summary>
        /// Moves the right-clicked result to the project named by the clicked submenu entry. The
        /// sender's ToString gives the entry text, which is the destination project name.
        /// </summary>
        private void MenuItemClickHandler(Object sender, EventArgs e)
        {
            try
            {
                string sNewProjectName = sender.ToString();

                Guid tmpGuid = Guid.Empty;
                string sResultID = null, sOldResultProjectName = null, sOldResultPath =null;
                DateTime dtResultDateTime;
                
                // The result is found by comparing a reformatted sequence entry with the button
                // text. A KeyValuePair prints as "[Scan1, T]"; stripping the brackets, turning the
                // comma into a space and collapsing the double space gives "Scan1 T". That matches
                // the "name datetime" caption built by RefeshProjectList.
                foreach (KeyValuePair<string, string> kvProject in m_arrAllProjects)
                    foreach (KeyValuePair<Guid, KeyValuePair<string, DateTime>> kvPair in m_sequencerProxy.ProjectSequences(kvProject.Key))
                    {
                        if (kvPair.Value.ToString().TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }).Replace(',', ' ').Replace("  ", " ") == m_sUserSelectedResult)

                        {
                            tmpGuid = kvPair.Key;
                            sResultID = kvPair.Value.ToString();
                            sOldResultProjectName = kvProject.Key.ToString();
                            sOldResultPath = kvProject.Value.ToString();
                            break;
                        }
                    }

                // The timestamp is parsed from the text after the first comma of the matched
                // entry, minus the trailing bracket: "[Scan1, T]" yields " T". When nothing
                // matched, sResultID is null and the exception ends up in the catch below.
                dtResultDateTime = DateTime.Parse(sResultID.Split(new char[] { ',' })[1].TrimEnd(new char[] { ']' }));

                // Only a successful MoveResult refreshes the list for the old project and sends
                // two change notifications. The first removes the result from the old project, and
                // the second adds it under the new one with the same GUID, path and time.
                if (m_sequencerProxy.MoveResult(sOldResultProjectName, sOldResultPath, tmpGuid, sResultID,  sNewProjectName , dtResultDateTime))
                {
                    RefeshProjectList(sOldResultProjectName);

                    ResultsData resultEventArgsDel = new Norrato.TOFDS.Sequencing.ResultsData();
                    resultEventArgsDel.sResultName = m_sUserSelectedResult;
                    resultEventArgsDel.sResultPath = sOldResultPath;
                    resultEventArgsDel.sResultProjectName = sOldResultProjectName;
                    resultEventArgsDel.sResultGuid = tmpGuid;
                    resultEventArgsDel.dtResultDateTime = dtResultDateTime;
                    resultEventArgsDel.bDeleteData = true;
                    
                    ResultsData resultEventArgsAdd = new Norrato.TOFDS.Sequencing.ResultsData();
                    resultEventArgsAdd.sResultName = m_sUserSelectedResult;
                    resultEventArgsAdd.sResultPath = sOldResultPath;
                    resultEventArgsAdd.sResultProjectName = sNewProjectName;
                    resultEventArgsAdd.sResultGuid = tmpGuid;
                    resultEventArgsAdd.dtResultDateTime = dtResultDateTime;
                    resultEventArgsAdd.bDeleteData = false;

                    //fire event for reflect change in destination project in ResultList 
                    m_sequencerProxy.FireResultListChanged(resultEventArgsDel, new EventArgs());
                    m_sequencerProxy.FireResultListChanged(resultEventArgsAdd, new EventArgs());
                }
            }
                catch(Exception ex){
                // Failures are both logged and shown to the user in a message box.
                Tracer.Exception( ex);
                MessageBox.Show(ex.Message);
                }
      	
        }

        protected void OnContainerMouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the press marker stops a later plain mouse move from starting a drag.
            m_objMouseDownObj = null;
        }

        /// <summary>
        /// A drag starts only while the same item stays pressed for more than 500 ms: a move 600 ms
        /// after a left press drags with Move allowed, and a right-button drag also allows Copy.
        /// The item's Tag, passed through PreProcessObjectList, becomes the drag data, so its array
        /// type name sets the data format seen by the drop target. Items must be CheckBox controls.
        /// </summary>
        protected void OnContainerButtonMouseMove(object sender, MouseEventArgs e)
        {
        	try {
            if ((e.Button == MouseButtons.Right) || (e.Button == System.Windows.Forms.MouseButtons.Left)) {
                if (m_objMouseDownObj == sender) {
                    if ((DateTime.Now - m_dtMouseDownTime).TotalMilliseconds > 500) {
                        object[] arrTmp = new object[1];
                        arrTmp[0] = ((CheckBox) sender).Tag;

                        if (PreProcessObjectList != null)
                            arrTmp = PreProcessObjectList(arrTmp);

                        DoDragDrop(arrTmp, DragDropEffects.Move |
                            (((e.Button == MouseButtons.Right))?DragDropEffects.Copy:DragDropEffects.None));
                        }
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnContainerDragOver(object sender, DragEventArgs drgevent)
        {
            try {
            // Recomputes the effect on each move over an item, the same way OnDragOver does for
            // the control.
            OnContainerDragEnter(sender, drgevent);
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnContainerDragEnter(object sender, DragEventArgs drgevent)
        {
            try {
            string[] arrFormats = drgevent.Data.GetFormats();
            // Key state bit 2 is the right mouse button
            if (arrFormats[0] == m_typeObjContainer.FullName) {
                // Unlike the control-level version, item drops do not check for handlers: Move is
                // always offered, and Copy is added for right-button drags. The final base call
                // raises this control's DragEnter event.
                drgevent.Effect = DragDropEffects.Move |
                    (((drgevent.KeyState & 2) > 0)?DragDropEffects.Copy:DragDropEffects.None);
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                drgevent.Effect = DragDropEffects.Move |
                    (((drgevent.KeyState & 2) > 0)?DragDropEffects.Copy:DragDropEffects.None);
                }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
                if (CheckFileFormats != null) {
                    if (CheckFileFormats((string[]) drgevent.Data.GetData(DataFormats.FileDrop))) {
                        drgevent.Effect = DragDropEffects.All;
                        }
                    }
                }
            else {
                drgevent.Effect = DragDropEffects.None;
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }

            base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// Drop onto a specific item. The checkbox and the drag arguments travel together in the
        /// MenuItem Tag, so the handlers can use the item's Tag as the target. The copy/move choice
        /// and the file-drop path follow OnDragDrop, but the parent form is not activated.
        /// </summary>
        private void OnContainerDragDrop(object sender, DragEventArgs drgevent)
        {
            try {
            string[] arrFormats = drgevent.Data.GetFormats();
            if (((arrFormats[0] == m_typeObjContainer.FullName) || (arrFormats[0] == m_typeObjContainerObj.FullName)) &&
                ((drgevent.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)) {
                MenuItem tmp = new MenuItem("Placeholder");
                tmp.Tag = new KeyValuePair<CheckBox, DragEventArgs>((CheckBox) sender, drgevent);

                if (drgevent.AllowedEffect == DragDropEffects.Copy) {
                    OnContainerContextMenuCopy(tmp, null);
                    }
                else if (drgevent.AllowedEffect == DragDropEffects.Move) {
                    OnContainerContextMenuMove(tmp, null);
                    }
                else {
                    // Let the user choose between copy and move
                    ContextMenu menu = new ContextMenu();

                    MenuItem menuItem = new MenuItem("Copy here");
                    menuItem.Tag = tmp.Tag;
                    menuItem.Click += new EventHandler(this.OnContainerContextMenuCopy);
                    if ((drgevent.AllowedEffect & DragDropEffects.Copy) == 0)
                        menuItem.Enabled = false;

                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("Move here");
                    menuItem.Tag = tmp.Tag;
                    menuItem.Click += new EventHandler(this.OnContainerContextMenuMove);
                    if ((drgevent.AllowedEffect & DragDropEffects.Move) == 0)
                        menuItem.Enabled = false;

                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("-");
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem("Cancel");
                    menu.MenuItems.Add(menuItem);

                    menu.Show(this, this.PointToClient(new Point(drgevent.X, drgevent.Y)));
                    }
                }
            else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
                if ((PreProcessObjectList != null) && (CheckFileFormats != null)) {
                    if (CheckFileFormats((string[]) drgevent.Data.GetData(DataFormats.FileDrop))) {
                        // Files have been drop on us we need to process them
                        object[] arrObjects = PreProcessObjectList((string[]) drgevent.Data.GetData(DataFormats.FileDrop));

                        if ((arrObjects != null) && (arrObjects.Length > 0)) {
                            DataObject doData = new DataObject(arrObjects);
                            DragEventArgs drgeventNew = new DragEventArgs(doData, drgevent.KeyState, drgevent.X, drgevent.Y, drgevent.AllowedEffect, drgevent.Effect);
                            MenuItem tmp = new MenuItem("Placeholder");
                            tmp.Tag = new KeyValuePair<CheckBox, DragEventArgs>((CheckBox) sender, drgeventNew);
                            OnContainerContextMenuCopy(tmp, null);
                            }
                        }
                    }
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnContainerContextMenuCopy(object sender, EventArgs args)
        {
            try {
            // Get the position that was clicked and find the item that it is relevant for
            CheckBox cbThisObject = ((KeyValuePair<CheckBox, DragEventArgs>) ((MenuItem) sender).Tag).Key;
            DragEventArgs drgevent = ((KeyValuePair<CheckBox, DragEventArgs>) ((MenuItem) sender).Tag).Value;

            string[] arrFormats = drgevent.Data.GetFormats();

            if (arrFormats[0] == m_typeObjContainer.FullName) {
                if (CopyContainers != null)
                    CopyContainers(this, new ContainerEventArgs(cbThisObject.Tag, false, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                if (CopyContainedObjects != null)
                    CopyContainedObjects(this, new ContainerEventArgs(cbThisObject.Tag, false, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnContainerContextMenuMove(object sender, EventArgs args)
        {
            try {
            // Get the position that was clicked and find the item that it is relevant for
            DragEventArgs drgevent = ((KeyValuePair<CheckBox, DragEventArgs>) ((MenuItem) sender).Tag).Value;
            // Same unpacking as the copy handler, raising the Move events with the item's Tag as
            // target.
            object cbThisObject = ((KeyValuePair<CheckBox, DragEventArgs>) ((MenuItem) sender).Tag).Key.Tag;

            string[] arrFormats = drgevent.Data.GetFormats();

            if (arrFormats[0] == m_typeObjContainer.FullName) {
                if (MoveContainers != null)
                    MoveContainers(this, new ContainerEventArgs(cbThisObject, false, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            else if (arrFormats[0] == m_typeObjContainerObj.FullName) {
                if (MoveContainedObjects != null)
                    MoveContainedObjects(this, new ContainerEventArgs(cbThisObject, false, (object[]) drgevent.Data.GetData(arrFormats[0])));
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnPendingCheckedChanged(object sender, EventArgs e)
        {
            try {
            // CheckedChanged fires on both radio buttons when the view switches, so the Checked
            // test raises Click only once, from the newly checked one; the host is expected to
            // reload Containers for that view.
            if (radioButtonViewPending.Checked) {
                this.OnClick(new EventArgs());
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        private void OnActiveCheckedChanged(object sender, EventArgs e)
        {
            try {
            if (radioButtonViewActive.Checked) {
                this.OnClick(new EventArgs());
                }
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }


        private void OnContainerQueueSizeChanged(object sender, EventArgs e)
        {
            try {
            // Keeps the list's bottom edge 3 px above the control's bottom; with height 220 and
            // list top 64 the list is 153 px high.
            m_buttonList.Size = new Size(m_buttonList.Width, this.Height - (m_buttonList.Top + 3));
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Every added button is placed at (5,2) at 32x32 inside the header band, so buttons
        /// overlap and visibility decides which one shows. The name is the key later used by
        /// IsButtonVisible and ButtonVisible.
        /// </summary>
        public void AddButton(System.Drawing.Icon btnUp, System.Drawing.Icon btnDown, System.EventHandler evt, string sSymName, bool bVis)
        {
            try {
            IconButton btnNew = new IconButton();
            btnNew.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            btnNew.Name = sSymName;
            btnNew.ButtonUpIcon = btnUp;
            btnNew.ButtonDownIcon = btnDown;
            btnNew.Location = new System.Drawing.Point(5, 2);
            btnNew.Size = new System.Drawing.Size(32, 32);
            btnNew.Visible = bVis;
            btnNew.Click += evt;
            this.Controls.Add(btnNew);
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }

        public bool IsButtonVisible(string sName)
        {
            // Returns the visibility of the last child control with that name, or false when none
            // matches.
            bool bResult = false;

            foreach (Control control in this.Controls)
                if (control.Name == sName) {
                    bResult = control.Visible;
                    }

            return bResult;
        }

        public void ButtonVisible(string sName, bool bVis)
        {
            // Changes only the first child control with a matching name.
            foreach (Control control in this.Controls)
                if (control.Name == sName) {
                    control.Visible = bVis;
                    return;
                }
        }
        #endregion

        #region private methods

        public bool IsContainerSelected(object chkContainer)
        {
            // Reference comparison with the list's selected item object.
            return (m_buttonList.SelectedItem == chkContainer);
        }

        public void RemoveContainer(object oldContainer)
        {
            m_buttonList.RemoveItem(oldContainer);
        }

        public void SelectContainer(object objContainer)
        {
            m_buttonList.SelectedItem = objContainer;
        }

        /// <summary>
        /// Builds an outline with rounded top corners and a square bottom. Arcs of diameter
        /// 2*radius sit at the top-left and top-right, inset by lw, and a bottom line runs right to
        /// left before the figure closes. For (0,0,100,50) with radius 5 and lw 1, the arcs sit in
        /// (1,0,10,10) and (89,0,10,10), and the line runs from (99,50) to (1,50). The caller owns
        /// the returned path.
        /// </summary>
        public static GraphicsPath RoundRect(Rectangle rect, int radius, int lw)
        {
            GraphicsPath functionReturnValue = new GraphicsPath();
            try {
            int X		= rect.X;
            int Y		= rect.Y;
            int width	= rect.Width;
            int height	= rect.Height;
            int d		= radius * 2;

            functionReturnValue.AddArc(X + lw, Y, d, d, 180, 90);
            functionReturnValue.AddArc(X + width - d - lw, Y, d, d, 270, 90);
            functionReturnValue.AddLine(X + width - 1, Y + height, X + 1, Y + height);
            functionReturnValue.CloseFigure();
            }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
            return functionReturnValue;
        }

        /// <summary>
        /// Exact, case-sensitive match against AllProjects keys. With AllProjects null, the loop
        /// throws, the exception is logged, and the result stays false.
        /// </summary>
        private bool DoesProjectNameExist(string sProjectName)
        { 
             //default to none;
            bool bResult = false;

            try
            {
                //check against the project array to see if the name exists already
                foreach (KeyValuePair<string, string> kvPair in m_arrAllProjects)
                {
                    if (kvPair.Key == sProjectName)
                    {
                        bResult = true;
                        break;
                    }
                }

                
            }
            catch (Exception exc)
            {
                Tracer.Exception(exc);
            }

            finally
            {

            }


            return bResult;
        }

        /// <summary>
        /// Reloads the list with the given project's sequences. Each caption is "name datetime" and
        /// each value is the whole sequence pair, so the captions match the search in
        /// MenuItemClickHandler. Going through Containers also resets the Running and Paused flags.
        /// </summary>
        private void RefeshProjectList(string sUserSelectedProject)
            {
            try {
                List<KeyValuePair<string, object>> lstSeqArgDataList = new List<KeyValuePair<string, object>>();

                KeyValuePair<Guid, KeyValuePair<string, DateTime>>[] arrKvPairSeqList = SequencerProxy.ProjectSequences(sUserSelectedProject);

                for (int i = 0; i < arrKvPairSeqList.Length; i++)
                    lstSeqArgDataList.Add(new KeyValuePair<string, object>(arrKvPairSeqList[i].Value.Key + " " + arrKvPairSeqList[i].Value.Value.ToString(), arrKvPairSeqList[i]));

                this.Containers = lstSeqArgDataList.ToArray();
                }
            catch(Exception exc) {
                Tracer.Exception( exc);
                }
        }



        #endregion

        /// <summary>
        /// Type whose FullName identifies container data; its element type is used for the instance
        /// checks on single items.
        /// </summary>
        private Type m_typeObjContainer;
        /// <summary>
        /// Type whose FullName identifies contained-object data.
        /// </summary>
        private Type m_typeObjContainerObj;

        public System.Drawing.Color GradientStart;
        public System.Drawing.Color GradientEnd;
        public System.Drawing.Color SelectedItem;
        public System.Drawing.Color NormalItem;

        /// <summary>
        /// This event is executed before to process an object list that will be added to the queue
        /// </summary>
        public PreProcessObjectListDelegate PreProcessObjectList;

        /// <summary>
        /// This event is executed to check whether dropped files have a supported format
        /// </summary>
        public CheckFileFormatsDelegate CheckFileFormats;

        /// <summary>
        /// Time of the last item press, compared with the 500 ms drag threshold.
        /// </summary>
        private DateTime m_dtMouseDownTime;
        /// <summary>
        /// Item currently held down; cleared on mouse-up so only a press on the same item can start
        /// a drag.
        /// </summary>
        private object m_objMouseDownObj;
        private ContainerQueueStyle m_cqsContainerQueueStyle;
        private string m_sCaption;
        private bool m_bOpen;
        private bool m_bRunning;
        private bool m_bPaused;
        private Font m_fontHeading;
        private ToolStrip m_toolStrip;

        /// <summary>
        /// Holds the optional "Running" and "Paused" status icons.
        /// </summary>
        private ImageList m_imageList;


        //Project array
        private KeyValuePair<String, String>[] m_arrAllProjects;

        //Sequencer proxy object
        private TOFDSSequencer m_sequencerProxy;

        //to trace selected result
        private String m_sUserSelectedResult;

        //allow move item in other project or not
        private bool m_bAllowMoveItem = false;

        #region Component Designer generated code

        /// <summary>
        /// Owns the image list and the designer context menus, all disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSeq;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1Seq;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItemSeq;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItemSeq;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItemSeq;
        private System.Windows.Forms.ToolStripMenuItem moveProjectToolStripMenuItemSeq;
        private System.Windows.Forms.RadioButton radioButtonViewPending;
        private System.Windows.Forms.RadioButton radioButtonViewActive;
        private System.Windows.Forms.Label labelSep;
        /// <summary>
        /// Its MouseDown shares the control's right-click handler, and its per-item mouse, drag and
        /// check events go to the OnContainer handlers.
        /// </summary>
        private ButtonList m_buttonList;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelQueueStyle;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the Pending view starts checked, the list is anchored on all sides, and
        /// the default context menu holds the shared Cut/Copy/Paste items until a right-click
        /// rebuilds a menu. contextMenuStripSeq is built but not assigned to any control here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            this.contextMenuStripSeq = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator1Seq = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItemSeq = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItemSeq = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItemSeq = new System.Windows.Forms.ToolStripMenuItem();
            this.moveProjectToolStripMenuItemSeq = new System.Windows.Forms.ToolStripMenuItem();

            this.radioButtonViewPending = new System.Windows.Forms.RadioButton();
            this.radioButtonViewActive = new System.Windows.Forms.RadioButton();
            this.labelSep = new System.Windows.Forms.Label();
            this.m_buttonList = new ButtonList();
            this.tableLayoutPanelQueueStyle = new System.Windows.Forms.TableLayoutPanel();
            this.contextMenuStrip.SuspendLayout();
            this.contextMenuStripSeq.SuspendLayout();
            this.tableLayoutPanelQueueStyle.SuspendLayout();
            this.SuspendLayout();
            //
            // contextMenuStrip
            //
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(155, 214);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(151, 6);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(151, 6);
            //
            // cutToolStripMenuItem
            //
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.OnContextMenuCutClicked);
            //
            // copyToolStripMenuItem
            //
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.OnContextMenuCopyClicked);
            //
            // pasteToolStripMenuItem
            //
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.OnContextMenuPasteClicked);
            //
            // contextMenuStripSeq
            //
            this.contextMenuStripSeq.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItemSeq,
            this.copyToolStripMenuItemSeq,
            this.pasteToolStripMenuItemSeq});
            this.contextMenuStripSeq.Name = "contextMenuStrip";
            this.contextMenuStripSeq.Size = new System.Drawing.Size(108, 120);
            //
            // toolStripSeparator1Seq
            //
            this.toolStripSeparator1Seq.Name = "toolStripSeparator1Seq";
            this.toolStripSeparator1Seq.Size = new System.Drawing.Size(104, 6);
            //
            // cutToolStripMenuItemSeq
            //
            this.cutToolStripMenuItemSeq.Name = "cutToolStripMenuItemSeq";
            this.cutToolStripMenuItemSeq.Size = new System.Drawing.Size(107, 22);
            this.cutToolStripMenuItemSeq.Text = "Cut";
            this.cutToolStripMenuItemSeq.Click += new System.EventHandler(this.OnContextMenuCutSeqClicked);
            //
            // copyToolStripMenuItemSeq
            //
            this.copyToolStripMenuItemSeq.Name = "copyToolStripMenuItemSeq";
            this.copyToolStripMenuItemSeq.Size = new System.Drawing.Size(107, 22);
            this.copyToolStripMenuItemSeq.Text = "Copy";
            this.copyToolStripMenuItemSeq.Click += new System.EventHandler(this.OnContextMenuCopySeqClicked);
            //
            // pasteToolStripMenuItemSeq
            //
            this.pasteToolStripMenuItemSeq.Name = "pasteToolStripMenuItemSeq";
            this.pasteToolStripMenuItemSeq.Size = new System.Drawing.Size(107, 22);
            this.pasteToolStripMenuItemSeq.Text = "Paste";
            this.pasteToolStripMenuItemSeq.Click += new System.EventHandler(this.OnContextMenuPasteSeqClicked);
            //
            // moveProjectToolStripMenuItemSeq
            //
            this.moveProjectToolStripMenuItemSeq.Name = "moveProjectToolStripMenuItemSeq";
            this.moveProjectToolStripMenuItemSeq.Size = new System.Drawing.Size(107, 22);
            this.moveProjectToolStripMenuItemSeq.Text = "Move To Project";
            //
            // radioButtonViewPending
            //
            this.radioButtonViewPending.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.radioButtonViewPending.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonViewPending.Checked = true;
            this.radioButtonViewPending.Location = new System.Drawing.Point(3, 3);
            this.radioButtonViewPending.Name = "radioButtonViewPending";
            this.radioButtonViewPending.Size = new System.Drawing.Size(78, 26);
            this.radioButtonViewPending.TabIndex = 1;
            this.radioButtonViewPending.TabStop = true;
            this.radioButtonViewPending.Text = "Pending";
            this.radioButtonViewPending.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonViewPending.UseVisualStyleBackColor = true;
            this.radioButtonViewPending.CheckedChanged += new System.EventHandler(this.OnPendingCheckedChanged);
            //
            // radioButtonViewActive
            //
            this.radioButtonViewActive.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.radioButtonViewActive.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonViewActive.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonViewActive.Location = new System.Drawing.Point(87, 3);
            this.radioButtonViewActive.Name = "radioButtonViewActive";
            this.radioButtonViewActive.Size = new System.Drawing.Size(79, 26);
            this.radioButtonViewActive.TabIndex = 1;
            this.radioButtonViewActive.Text = "Active";
            this.radioButtonViewActive.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonViewActive.UseVisualStyleBackColor = false;
            this.radioButtonViewActive.CheckedChanged += new System.EventHandler(this.OnActiveCheckedChanged);
            //
            // labelSep
            //
            this.labelSep.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelSep.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelSep.Location = new System.Drawing.Point(3, 59);
            this.labelSep.Name = "labelSep";
            this.labelSep.Size = new System.Drawing.Size(163, 2);
            this.labelSep.TabIndex = 2;
            //
            // m_buttonList
            //
            this.m_buttonList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_buttonList.BackColor = System.Drawing.Color.Transparent;
            this.m_buttonList.Location = new System.Drawing.Point(3, 64);
            this.m_buttonList.Name = "buttonList";
            this.m_buttonList.Size = new System.Drawing.Size(163, 113);

            this.m_buttonList.TabIndex = 2;
            this.m_buttonList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseButtonDownEvent);
            this.m_buttonList.ItemCheckedChanged += new System.EventHandler(this.OnContainerSelected);

            this.m_buttonList.ItemMouseDown += new System.Windows.Forms.MouseEventHandler(this.OnContainerMouseDown);
            this.m_buttonList.ItemMouseMove += new System.Windows.Forms.MouseEventHandler(this.OnContainerButtonMouseMove);
            this.m_buttonList.ItemDragOver += new System.Windows.Forms.DragEventHandler(this.OnContainerDragOver);
            this.m_buttonList.ItemDragEnter += new System.Windows.Forms.DragEventHandler(this.OnContainerDragEnter);
            this.m_buttonList.ItemDragDrop += new System.Windows.Forms.DragEventHandler(this.OnContainerDragDrop);
            //
            // tableLayoutPanelQueueStyle
            //
            this.tableLayoutPanelQueueStyle.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.tableLayoutPanelQueueStyle.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelQueueStyle.ColumnCount = 2;
            this.tableLayoutPanelQueueStyle.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelQueueStyle.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelQueueStyle.Controls.Add(this.radioButtonViewActive, 1, 0);
            this.tableLayoutPanelQueueStyle.Controls.Add(this.radioButtonViewPending, 0, 0);
            this.tableLayoutPanelQueueStyle.Location = new System.Drawing.Point(0, 26);
            this.tableLayoutPanelQueueStyle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.tableLayoutPanelQueueStyle.Name = "tableLayoutPanelQueueStyle";
            this.tableLayoutPanelQueueStyle.RowCount = 1;
            this.tableLayoutPanelQueueStyle.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelQueueStyle.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelQueueStyle.Size = new System.Drawing.Size(169, 32);
            this.tableLayoutPanelQueueStyle.TabIndex = 2;
            //
            // ContainerQueue
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Controls.Add(this.tableLayoutPanelQueueStyle);
            this.Controls.Add(this.m_buttonList);
            this.Controls.Add(this.labelSep);
            this.Name = "ContainerQueue";
            this.Size = new System.Drawing.Size(169, 220);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseButtonDownEvent);
            this.SizeChanged += new System.EventHandler(this.OnContainerQueueSizeChanged);
            this.contextMenuStrip.ResumeLayout(false);
            this.contextMenuStripSeq.ResumeLayout(false);
            this.tableLayoutPanelQueueStyle.ResumeLayout(false);
            this.ResumeLayout(false);

            }

#endregion

            }
            }
