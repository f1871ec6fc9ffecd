/*
 * Shows a dockable status bar made of columns. Each column is a bordered panel with a bold
 * caption, an optional state icon and pairs of left and right text rows, all laid out inside a
 * flow panel. Callers add columns with AddField, add rows with AddFieldRow and update them with
 * SetFieldRow. Every lookup goes by the names "Column{n}", "lblRowLeft{i}" and "lblRowRight{i}",
 * and the loops stop at the first missing index, so the numbering must stay contiguous. Setting
 * StatusBarDock measures all visible text, moves and sizes the hosting form along a screen edge,
 * and re-lays every row. A background thread ticks every 250 ms and, through Invoke, steps the
 * image of each clock icon listed in m_listClocks until Dispose signals it to quit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public class MiStatusBar : UserControl
    {
        /// <summary>
        /// Win32 SetWindowPos flag bits (SWP_NOSIZE, SWP_NOMOVE, SWP_NOACTIVATE), combined so that
        /// a call changes only the form's z-order.
        /// </summary>
        [Flags]
        enum WindowFlags : int
        {
            NoSize = 0x0001,
            NoMove = 0x0002,
            NoActivate = 0x0010
        } //WindowFlags

        /// <summary>
        /// Special insert-after handles for SetWindowPos: -1 places the window above all
        /// non-topmost windows, and -2 places it back among them.
        /// </summary>
        enum WindowInsertPoint : int
        {
            TopMost = -1,
            NotTopMost = -2
        } //WindowInsertPoint

        /// <summary>
        /// Each value is an index into imageList, in the key order set in InitializeComponent: 0 is
        /// blank, 1 to 6 are the static icons, and 7 is the first of the 28 clock frames that
        /// UpdateClocks cycles through (indices 7 to 34).
        /// </summary>
        public enum StatusBarIcons : int
        {
            None = 0,
            TempOK = 1,
            TempCool = 2,
            TempHot = 3,
            OK = 4,
            NotOK = 5,
            ClockOff = 6,
            ClockOn = 7,
            // The names the instrument status bars use, for the icons that show their states: a
            // zone heating up is still cool, one cooling down is still hot.
            Normal = OK,
            Inactive = TempOK,
            HeatUp = TempCool,
            Cool = TempHot,
            NotReady = NotOK,
            Running = ClockOn,
            Stopped = ClockOff
        }

        public enum StatusBarStyle : int
        {
            sbFlat = 1,
            sbRised = 2,
            sbInsite = 3
        } //StatusBarStyle

        public enum StatusBarAlign : int
        {
            miLeft = 1,
            miRight = 2
        } //StatusBarAlign

        public enum StatusBarColumnStyle : int
        {
            NoEdge = 0,
            Flat = 1,
            Sunken = 2
        } //StatusBarColumnStyle

        /// <summary>
        /// Both values are only stored until the hosting form exists; OnStatusBarLoad applies them
        /// once it does.
        /// </summary>
        private bool m_bAlwaysOnTop = true;
        private DockStyle m_dsDock = DockStyle.Top;
        /// <summary>
        /// Signalled in Dispose to end the loop in ClockAnimationThread.
        /// </summary>
        private ManualResetEvent m_mreQuit = new ManualResetEvent(false);
        /// <summary>
        /// Icon labels whose image is being animated. The list is guarded by locking the list
        /// itself, because SetFieldRow and UpdateClocks both change it. Each listed label's Tag
        /// holds its current frame number, 0 to 27.
        /// </summary>
        private List<Label> m_listClocks = new List<Label>();

        /// <summary>
        /// Builds the designer controls, hooks the right-click menus and the Load replay of
        /// settings, and starts the clock thread, which keeps running until Dispose sets m_mreQuit.
        /// </summary>
        public MiStatusBar()
        {
            InitializeComponent();

            // subscribe to the mouse event for the context menu
            flowLayoutPanel.MouseDown += new MouseEventHandler(OnStatusBarMouseDown);

            // subscribe to the load event for processing initial settings
            this.Load += new System.EventHandler(OnStatusBarLoad);

            // start monitoring clocks
            Thread thrUpdateClocks = Preferences.AllocateThread(new System.Threading.ThreadStart(ClockAnimationThread), "Clock Animation");
            thrUpdateClocks.Start();
        } //MiStatusBar

        #region Properties
        public bool AlwaysOnTop
        {
            get
            {
                return m_bAlwaysOnTop;
            }
            set
            {
                m_bAlwaysOnTop = value;

                // Before the form's handle exists the value is only kept; OnStatusBarLoad sets it
                // again later so the change still takes effect.
                if (this.FindForm() != null && this.FindForm().IsHandleCreated)
                {
                    if (m_bAlwaysOnTop == true)
                    {
                        // NoSize and NoMove make SetWindowPos ignore the zero position and size
                        // arguments, and NoActivate keeps focus where it is, so only the topmost
                        // state changes.
                        SetWindowPos(this.FindForm().Handle,
                            (IntPtr)(int)WindowInsertPoint.TopMost,
                            0, 0, 0, 0,
                            WindowFlags.NoActivate | WindowFlags.NoSize | WindowFlags.NoMove);
                    }
                    else
                    {
                        SetWindowPos(this.FindForm().Handle,
                            (IntPtr)(int)WindowInsertPoint.NotTopMost,
                            0, 0, 0, 0,
                            WindowFlags.NoActivate | WindowFlags.NoSize | WindowFlags.NoMove);
                    }
                }
            }
        }

        /// <summary>
        /// Docks the hosting form against a screen edge and re-lays all columns; assigning the
        /// current value again is how the other methods force a fresh layout.
        /// </summary>
        public DockStyle StatusBarDock
        {
            get
            {
                return m_dsDock;
            }
            set
            {
                m_dsDock = value;

                // resize column widths if neccesary to fit all text
                Size sizeMaxCol = CalcMaxColSize();

                if (this.FindForm() != null)
                {
                    // Side docking makes the form a full-height strip as wide as the widest column
                    // plus 8 pixels, and stretches every column to that same width.
                    if (m_dsDock == DockStyle.Left || m_dsDock == DockStyle.Right)
                    {
                        // For Right, x is the screen width minus the strip width; e.g. on a
                        // 1920-pixel screen with a widest column of 120, the form is 128 wide at x
                        // = 1792.
                        this.FindForm().Location = new Point(m_dsDock == DockStyle.Left ? 0 : Screen.FromControl(this).Bounds.Width - (sizeMaxCol.Width + 8), 0);
                        this.FindForm().Size = new Size(sizeMaxCol.Width + 8, Screen.FromControl(this).Bounds.Height);

                        // The loop stops at the first missing "Column{i}" name, which is why
                        // RemoveField renumbers the remaining columns.
                        for (int i = 0; this.flowLayoutPanel.Controls.ContainsKey("Column" + i.ToString()); i++)
                        {
                            Panel panelColumn = (Panel)this.flowLayoutPanel.Controls["Column" + i.ToString()];
                            KeyValuePair<bool, bool> kvpColumn = (KeyValuePair<bool, bool>)panelColumn.Tag;

                            // Rows start 20 pixels in when the column shows its icon, leaving room
                            // for the 16-pixel image at the left.
                            int iLeft = kvpColumn.Value ? 20 : 0;
                            // Row labels start 16 pixels down, below the 14-pixel caption at y =
                            // 1.
                            int iTop = 16;

                            int iLeftWidth;
                            int iRightWidth;
                            int iSpaceWidth;
                            // Empty test strings make the width depend only on the caption and on
                            // the visible rows already in the column.
                            int iColumnWidth = CalcColumnWidth(i, "", "", out iLeftWidth, out iRightWidth, out iSpaceWidth);

                            // pad out extra space
                            iSpaceWidth += sizeMaxCol.Width - iColumnWidth;

                            // resize the column if necessary to fit all required text
                            iColumnWidth = sizeMaxCol.Width;
                            panelColumn.Width = iColumnWidth;

                            for (int index = 0; panelColumn.Controls.ContainsKey("lblRowLeft" + index.ToString()); index++)
                            {
                                // Hidden rows keep their old position but add no height, so the
                                // visible rows close up under one another.
                                if (panelColumn.Controls["lblRowLeft" + index.ToString()].Visible == true)
                                {
                                    panelColumn.Controls["lblRowLeft" + index.ToString()].Top = iTop;
                                    panelColumn.Controls["lblRowRight" + index.ToString()].Top = iTop;

                                    iTop += 14;
                                }

                                // Widths and horizontal positions are set for hidden rows too, so
                                // they line up when shown again.
                                panelColumn.Controls["lblRowLeft" + index.ToString()].Left = iLeft;
                                panelColumn.Controls["lblRowLeft" + index.ToString()].Width = iLeftWidth;

                                panelColumn.Controls["lblRowRight" + index.ToString()].Left = iLeft + iSpaceWidth + iLeftWidth;
                                panelColumn.Controls["lblRowRight" + index.ToString()].Width = iRightWidth;
                            } //for index

                            // The height is 16 for the caption, plus 14 per visible row, plus 4
                            // padding; e.g. 3 visible rows give 62.
                            iTop += 4;
                            panelColumn.Height = iTop;
                        } //for i
                    }
                    else
                    {
                        // Top or bottom docking makes the form span the screen width and sets its
                        // height to the tallest column plus 8; for Bottom, y is the screen height
                        // minus that.
                        this.FindForm().Location = new Point(0, m_dsDock == DockStyle.Top ? 0 : Screen.FromControl(this).Bounds.Height - (sizeMaxCol.Height + 8));
                        this.FindForm().Size = new Size(Screen.FromControl(this).Bounds.Width, sizeMaxCol.Height + 8);

                        for (int i = 0; this.flowLayoutPanel.Controls.ContainsKey("Column" + i.ToString()); i++)
                        {
                            Panel panelColumn = (Panel)this.flowLayoutPanel.Controls["Column" + i.ToString()];
                            KeyValuePair<bool, bool> kvpColumn = (KeyValuePair<bool, bool>)panelColumn.Tag;

                            int iLeft = kvpColumn.Value ? 20 : 0;
                            int iTop = 16;

                            int iLeftWidth;
                            int iRightWidth;
                            int iSpaceWidth;
                            int iColumnWidth = CalcColumnWidth(i, "", "", out iLeftWidth, out iRightWidth, out iSpaceWidth);

                            // resize the column if necessary to fit all required text
                            if (iColumnWidth > panelColumn.MinimumSize.Width)
                            {
                                panelColumn.Width = iColumnWidth;
                            }
                            else
                            {
                                panelColumn.Width = panelColumn.MinimumSize.Width;
                                iSpaceWidth += panelColumn.MinimumSize.Width - iColumnWidth;
                            }

                            for (int index = 0; panelColumn.Controls.ContainsKey("lblRowLeft" + index.ToString()); index++)
                            {
                                if (panelColumn.Controls["lblRowLeft" + index.ToString()].Visible == true)
                                {
                                    panelColumn.Controls["lblRowLeft" + index.ToString()].Top = iTop;
                                    panelColumn.Controls["lblRowRight" + index.ToString()].Top = iTop;

                                    iTop += 14;
                                }

                                panelColumn.Controls["lblRowLeft" + index.ToString()].Left = iLeft;
                                panelColumn.Controls["lblRowLeft" + index.ToString()].Width = iLeftWidth;

                                panelColumn.Controls["lblRowRight" + index.ToString()].Left = iLeft + iSpaceWidth + iLeftWidth;
                                panelColumn.Controls["lblRowRight" + index.ToString()].Width = iRightWidth;
                            } //for index

                            // Every column takes the tallest column's height.
                            panelColumn.Height = sizeMaxCol.Height;
                        } //for i
                    }
                }
            }
        }

        /// <summary>
        /// Counts the children of the flow panel, which are the column panels added by AddField.
        /// </summary>
        public int NumberOfFields
        {
            get
            {
                return flowLayoutPanel.Controls.Count;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Appends a column panel named after the current column count, so the new column's index
        /// is NumberOfFields before the call. The Tag pair holds resizable and iconVisible; the
        /// layout code reads only the second value, as the 20-pixel icon offset.
        /// </summary>
        public void AddField(string caption, BorderStyle style, bool resizable, bool iconVisible)
        {
            // create containing panel
            Panel panelColumn = new Panel();
            Label lblCaption = new Label();
            Label lblIcon = new Label();

            // define the panel's properties
            panelColumn.BorderStyle = style;
            panelColumn.Controls.Add(lblCaption);
            panelColumn.Controls.Add(lblIcon);
            panelColumn.Location = new System.Drawing.Point(0, 0);
            panelColumn.Name = "Column" + this.flowLayoutPanel.Controls.Count.ToString();
            // The panel is 80 wide at first; the first AddFieldRow or StatusBarDock layout that
            // measures a wider text replaces this width.
            panelColumn.Size = new System.Drawing.Size(80, this.Height - 5);
            panelColumn.Tag = new KeyValuePair<bool, bool>(resizable, iconVisible); //resizable, with icon
            panelColumn.MouseDown += new MouseEventHandler(OnColumnMouseDown);

            // define the caption
            lblCaption.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            lblCaption.AutoSize = false;
            lblCaption.Font = new System.Drawing.Font(this.Font, FontStyle.Bold);
            // The caption starts after the icon space and is anchored left and right, so it
            // stretches as the panel widens.
            lblCaption.Location = new Point(iconVisible ? 20 : 0, 1);
            lblCaption.Name = "lblCaption";
            lblCaption.Size = new Size(panelColumn.Width - lblCaption.Left, 14);
            lblCaption.Text = caption;
            lblCaption.TextAlign = ContentAlignment.MiddleLeft;
            // Mouse-downs on the caption and the icon are forwarded to the column handler, so a
            // right-click anywhere in a column opens that column's menu.
            lblCaption.MouseDown += new MouseEventHandler(OnItemMouseDown);

            // define the icon
            lblIcon.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
            lblIcon.AutoSize = false;
            lblIcon.ImageList = imageList;
            // The icon starts as OK even when it is hidden; AddFieldRow and SetFieldRow change it
            // later.
            lblIcon.ImageIndex = (int)StatusBarIcons.OK;
            lblIcon.Location = new System.Drawing.Point(1, 1);
            lblIcon.Name = "lblImage";
            lblIcon.Size = new System.Drawing.Size(16, 16);
            lblIcon.Visible = iconVisible;
            lblIcon.MouseDown += new MouseEventHandler(OnItemMouseDown);

            // add the panel to the status bar control
            flowLayoutPanel.Controls.Add(panelColumn);
        } //AddField

        /// <summary>
        /// Appends a left/right text row to a column and sets the column icon; a column index that
        /// does not exist is ignored. The first call on a column creates the labels with suffix 0,
        /// which SetFieldRow addresses as row 1.
        /// </summary>
        public void AddFieldRow(int column, string leftCaption, string rightCaption, StatusBarIcons img, bool visible)
        {
            // check that the requested column exists
            if (flowLayoutPanel.Controls.ContainsKey("Column" + column.ToString()))
            {
                Panel panelColumn = (Panel)this.flowLayoutPanel.Controls["Column" + column.ToString()];
                KeyValuePair<bool, bool> kvpColumn = (KeyValuePair<bool, bool>)panelColumn.Tag;

                // update the column icon
                ((Label)panelColumn.Controls["lblImage"]).ImageIndex = (int)img;

                int iIconOffset = kvpColumn.Value ? 20 : 0;
                int iRowTop = 16;

                int iLeftWidth;
                int iRightWidth;
                int iSpaceWidth;
                // The new captions are passed as test strings because their labels do not exist
                // yet; they are measured even when the row is added hidden.
                int iColumnWidth = CalcColumnWidth(column, leftCaption, rightCaption, out iLeftWidth, out iRightWidth, out iSpaceWidth);

                // resize the column if necessary to fit all required text
                if (iColumnWidth > panelColumn.MinimumSize.Width)
                {
                    panelColumn.Width = iColumnWidth;
                }

                // get the index for the new row
                int iRowIndex = 0;
                // Walks the existing rows to find the first free index. On the way it re-applies
                // the new widths to each row and counts visible rows to find where the new one
                // goes; e.g. two visible rows put it at 16 + 28 = 44.
                while (panelColumn.Controls.ContainsKey("lblRowLeft" + iRowIndex.ToString()))
                {
                    if (panelColumn.Controls["lblRowLeft" + iRowIndex.ToString()].Visible == true)
                        iRowTop += 14;

                    // adjust existing row positions for new widths
                    panelColumn.Controls["lblRowLeft" + iRowIndex.ToString()].Left = iIconOffset;
                    panelColumn.Controls["lblRowLeft" + iRowIndex.ToString()].Width = iLeftWidth;

                    panelColumn.Controls["lblRowRight" + iRowIndex.ToString()].Left = iIconOffset + iSpaceWidth + iLeftWidth;
                    panelColumn.Controls["lblRowRight" + iRowIndex.ToString()].Width = iRightWidth;

                    iRowIndex++;
                } //while

                // add the left side text for the new row
                Label lblRowLeft = new Label();
                lblRowLeft.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left));
                lblRowLeft.AutoSize = false;
                lblRowLeft.Location = new Point(iIconOffset, iRowTop);
                lblRowLeft.Name = "lblRowLeft" + iRowIndex.ToString();
                lblRowLeft.Size = new Size(iLeftWidth, 14);
                lblRowLeft.Text = leftCaption;
                lblRowLeft.TextAlign = ContentAlignment.MiddleLeft;
                lblRowLeft.Visible = visible;
                lblRowLeft.MouseDown += new MouseEventHandler(OnItemMouseDown);

                // add the right side text for the new row
                Label lblRowRight = new Label();
                // The right text is anchored to the right edge and right-aligned, so it follows
                // the right edge when the column is resized.
                lblRowRight.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
                lblRowRight.AutoSize = false;
                lblRowRight.Location = new Point(iIconOffset + iSpaceWidth + iLeftWidth, iRowTop);
                lblRowRight.Name = "lblRowRight" + iRowIndex.ToString();
                lblRowRight.Size = new Size(iRightWidth, 14);
                lblRowRight.Text = rightCaption;
                lblRowRight.TextAlign = ContentAlignment.MiddleRight;
                lblRowRight.Visible = visible;
                lblRowRight.MouseDown += new MouseEventHandler(OnItemMouseDown);

                // add the new rows to the column
                panelColumn.Controls.Add(lblRowLeft);
                panelColumn.Controls.Add(lblRowRight);
            } //if column exists
        } //AddFieldRow

        /// <summary>
        /// Updates one cell: row 0 is the column header (caption and icon), and row n above 0
        /// addresses the labels with suffix n-1. bLeft picks which side's text changes. Missing
        /// columns or rows are ignored.
        /// </summary>
        public void SetFieldRow(int col, int row, string sCaption, bool bLeft, StatusBarIcons img, bool bBold)
        {
            if (this.flowLayoutPanel.Controls.ContainsKey("Column" + col.ToString()))
            {
                // retrieve the required column
                Panel column = (Panel)flowLayoutPanel.Controls["Column" + col.ToString()];
                KeyValuePair<bool, bool> kvp = (KeyValuePair<bool, bool>)column.Tag;

                // update the icon if required
                Color colorForeColor = Color.Black;

                if (row == 0)
                {
                    // update column icon
                    if (img != StatusBarIcons.ClockOn)
                    {
                        ((Label)column.Controls["lblImage"]).ImageIndex = (int)img;
                    }

                    //Update clock list
                    lock (m_listClocks)
                    {
                        if (img == MiStatusBar.StatusBarIcons.ClockOn)
                        {
                            if (!m_listClocks.Contains((Label)column.Controls["lblImage"]))
                            {
                                ((Label)column.Controls["lblImage"]).ImageIndex = (int)img;
                                ((Label)column.Controls["lblImage"]).Tag = 0;
                                m_listClocks.Add((Label)column.Controls["lblImage"]);
                            }
                        }
                        else if (m_listClocks.Contains((Label)column.Controls["lblImage"]))
                        {
                            m_listClocks.Remove((Label)column.Controls["lblImage"]);
                            ((Label)column.Controls["lblImage"]).Tag = null;
                        }
                    }

                    // update the caption
                    Label lblCaption = (Label)column.Controls["lblCaption"];
                    // The text and font are assigned only when they differ, which avoids repaints
                    // when the same values arrive again.
                    if (lblCaption.Text != sCaption) lblCaption.Text = sCaption;
                    if (lblCaption.Font.Bold != bBold) lblCaption.Font = new System.Drawing.Font(lblCaption.Font, bBold ? FontStyle.Bold : FontStyle.Regular);
                }
                else
                {
                    if (img == StatusBarIcons.NotOK || img == StatusBarIcons.TempHot) colorForeColor = Color.Red;
                    else if (img == StatusBarIcons.TempCool) colorForeColor = Color.Blue;

                    // Row n is stored as the labels with suffix n-1, because row 0 means the
                    // header.
                    if (column.Controls.ContainsKey("lblRowLeft" + (row - 1).ToString()))
                    {
                        // The colour always goes to the right-hand label, even when bLeft then
                        // switches the text update to the left label.
                        Label lblRow = (Label)column.Controls["lblRowRight" + (row - 1).ToString()];
                        if (lblRow.ForeColor != colorForeColor) lblRow.ForeColor = colorForeColor;
                        if (bLeft == true) lblRow = (Label)column.Controls["lblRowLeft" + (row - 1).ToString()];

                        // update row properties	
                        if (lblRow.Text != sCaption) lblRow.Text = sCaption;
                        if (lblRow.Font.Bold != bBold) lblRow.Font = new System.Drawing.Font(lblRow.Font, bBold ? FontStyle.Bold : FontStyle.Regular);
                    }
                }
            }
        } //SetFieldRow

        /// <summary>
        /// Sets the narrowest width a column may take; StatusBarDock and AddFieldRow compare
        /// measured widths against it. The height of 0 leaves the height unconstrained.
        /// </summary>
        public void SetFieldMinWidth(int col, int width)
        {
            if (this.flowLayoutPanel.Controls.ContainsKey("Column" + col.ToString()))
            {
                Panel column = (Panel)flowLayoutPanel.Controls["Column" + col.ToString()];
                column.MinimumSize = new Size(width, 0);
            }
        } //SetFieldMinWidth

        /// <summary>
        /// Removes the column with the given index and renumbers each higher column down by one,
        /// keeping the names contiguous for the other loops; an unknown index changes nothing.
        /// </summary>
        public void RemoveField(int iIndex)
        {
            int colIndex;

            for (int i = 0; i < flowLayoutPanel.Controls.Count; i++)
            {
                // Substring(6) skips the "Column" prefix; e.g. "Column12" yields 12.
                colIndex = Convert.ToInt32(flowLayoutPanel.Controls[i].Name.Substring(6));
                if (colIndex == iIndex)
                {
                    flowLayoutPanel.Controls.RemoveAt(i);
                    // RemoveAt shifts the following panels down one place, so i is stepped back to
                    // visit the panel that moved into this slot.
                    i--;
                }
                else if (colIndex > iIndex)
                {
                    flowLayoutPanel.Controls[i].Name = "Column" + (colIndex - 1).ToString();
                }
            }
        } //RemoveField

        /// <summary>
        /// Counts the rows whose left label is visible; a missing column gives 0.
        /// </summary>
        public int GetFieldVisibleRows(int col)
        {
            int count = 0;

            if (this.flowLayoutPanel.Controls.ContainsKey("Column" + col.ToString()))
            {
                // retrieve the required column
                Panel column = (Panel)flowLayoutPanel.Controls["Column" + col.ToString()];
                for (int i = 0; column.Controls.ContainsKey("lblRowLeft" + i.ToString()); i++)
                {
                    if (column.Controls["lblRowLeft" + i.ToString()].Visible == true)
                        count++;
                }
            }

            return count;
        } //GetFieldVisibleRows

        /// <summary>
        /// Replays both settings through their setters, which act fully only once the form and its
        /// handle exist.
        /// </summary>
        private void OnStatusBarLoad(object sender, System.EventArgs e)
        {
            StatusBarDock = m_dsDock;
            AlwaysOnTop = m_bAlwaysOnTop;
        } //OnStatusBarLoad

        /// <summary>
        /// Converts the label-relative mouse position into the parent panel's coordinates by adding
        /// the label's offset, then handles the click as if it had hit the panel.
        /// </summary>
        private void OnItemMouseDown(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;

            MouseEventArgs newArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);

            OnColumnMouseDown(c.Parent, newArgs);
        } //OnItemMouseDown

        /// <summary>
        /// On a right-click, replaces the control's context menu with one listing this column's
        /// rows (visible ones in bold), then Select all, Deselect all and the common items. Each
        /// row item's Tag is its left label and each bulk item's Tag is the panel; the click
        /// handlers read these back.
        /// </summary>
        private void OnColumnMouseDown(object sender, MouseEventArgs e)
        {
            Panel panelColumn = (Panel)sender;

            if (e.Button == MouseButtons.Right)
            {
                ToolStripMenuItem tsmiRow;
                // Both flags start true and are cleared by the rows; with no rows both stay true,
                // which disables both Select all and Deselect all.
                bool bAllRowsSelected = true;
                bool bNoRowsSelected = true;

                this.ContextMenuStrip = new ContextMenuStrip();

                int row = 0;
                while (panelColumn.Controls.ContainsKey("lblRowLeft" + row.ToString()))
                {
                    bool bVisible = panelColumn.Controls["lblRowLeft" + row.ToString()].Visible;

                    tsmiRow = new ToolStripMenuItem(panelColumn.Controls["lblRowLeft" + row.ToString()].Text, null, OnItemCheckedChanged);
                    tsmiRow.Tag = panelColumn.Controls["lblRowLeft" + row.ToString()];

                    if (bVisible == true)
                    {
                        // set item font to bold
                        tsmiRow.Font = new Font(tsmiRow.Font, FontStyle.Bold);
                        bNoRowsSelected = false;
                    }
                    else
                        bAllRowsSelected = false;

                    this.ContextMenuStrip.Items.Add(tsmiRow);
                    row++;
                }

                // wind up the context menu
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                tsmiRow = new ToolStripMenuItem("Select all", null, OnSelectAll);
                tsmiRow.Enabled = !bAllRowsSelected;
                tsmiRow.Tag = panelColumn;
                this.ContextMenuStrip.Items.Add(tsmiRow);

                tsmiRow = new ToolStripMenuItem("Deselect all", null, OnDeselectAll);
                tsmiRow.Enabled = !bNoRowsSelected;
                tsmiRow.Tag = panelColumn;
                this.ContextMenuStrip.Items.Add(tsmiRow);

                AddCommonCMSItems();
            }
        } //OnColumnMouseDown

        /// <summary>
        /// A mouse-down with any button on the bare flow panel leaves only the dock, topmost, hide
        /// and cancel items in the menu.
        /// </summary>
        private void OnStatusBarMouseDown(object sender, MouseEventArgs e)
        {
            this.ContextMenuStrip = new ContextMenuStrip();
            AddCommonCMSItems();
        } //OnStatusBarMouseDown

        private void OnStatusBarHide(object sender, EventArgs e)
        {
            // Closes the form that hosts the bar, not just this control.
            this.FindForm().Close();
        } //OnStatusBarHide

        private void OnAlwaysOnTopCheckedChanged(object sender, System.EventArgs e)
        {
            // Flips the stored value; the menu item's check mark is rebuilt from it the next time
            // a menu is created.
            AlwaysOnTop = !AlwaysOnTop;
        } //OnAlwaysOnTopCheckedChanged

        private void OnStatusBarDockChanged(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmiSource = (ToolStripMenuItem)sender;
            // The item's Tag holds the DockStyle set in AddCommonCMSItems.
            StatusBarDock = (DockStyle)tsmiSource.Tag;
        } //OnStatusBarDockChanged

        /// <summary>
        /// Shows every row of the column stored in the menu item's Tag, then re-lays the bar.
        /// </summary>
        private void OnSelectAll(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmiParent = (ToolStripMenuItem)sender;
            Panel panelColumn = (Panel)tsmiParent.Tag;
            
            int row;
            row = 0;
            while (panelColumn.Controls.ContainsKey("lblRowLeft" + row.ToString()))
            {
                panelColumn.Controls["lblRowLeft" + row.ToString()].Visible = true;
                panelColumn.Controls["lblRowRight" + row.ToString()].Visible = true;

                row++;
            } //while

            // refresh position and size of column rows
            StatusBarDock = m_dsDock;
        } //OnSelectAll

        /// <summary>
        /// Hides every row of the column, then re-lays the bar; hidden rows also drop out of the
        /// width measurement.
        /// </summary>
        private void OnDeselectAll(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmiParent = (ToolStripMenuItem)sender;
            Panel panelColumn = (Panel)tsmiParent.Tag;

            int row;
            row = 0;
            while (panelColumn.Controls.ContainsKey("lblRowLeft" + row.ToString()))
            {
                panelColumn.Controls["lblRowLeft" + row.ToString()].Visible = false;
                panelColumn.Controls["lblRowRight" + row.ToString()].Visible = false;

                row++;
            } //while

            // refresh position and size of column rows
            StatusBarDock = m_dsDock;
        } //OnDeselectAll

        /// <summary>
        /// Toggles one row. The menu item's Tag is the left label, and the matching right label is
        /// found by the index after the 10-character "lblRowLeft" prefix; e.g. "lblRowLeft3" pairs
        /// with "lblRowRight3".
        /// </summary>
        private void OnItemCheckedChanged(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmiSource = (ToolStripMenuItem)sender;
            Label lblRowLeft = (Label)tsmiSource.Tag;
            Label lblRowRight = (Label)lblRowLeft.Parent.Controls["lblRowRight" + lblRowLeft.Name.Substring(10)];

            lblRowLeft.Visible = !lblRowLeft.Visible;
            lblRowRight.Visible = !lblRowRight.Visible;

            // refresh position and size of column rows
            StatusBarDock = m_dsDock;
        } //OnItemCheckedChanged

        /// <summary>
        /// Appends the items shared by every context menu, with a separator only when column items
        /// came first. The four dock choices carry their DockStyle in Tag and are checked against
        /// the current dock.
        /// </summary>
        private void AddCommonCMSItems()
        {
            if (this.ContextMenuStrip.Items.Count > 0)
                this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            
            ToolStripMenuItem tsmiDockMain = new ToolStripMenuItem("Dock");
            ToolStripMenuItem tsmiDockChild;

            tsmiDockChild = new ToolStripMenuItem("Left", null, OnStatusBarDockChanged);
            tsmiDockChild.Checked = m_dsDock == DockStyle.Left;
            tsmiDockChild.Tag = DockStyle.Left;

            tsmiDockMain.DropDown.Items.Add(tsmiDockChild);

            tsmiDockChild = new ToolStripMenuItem("Right", null, OnStatusBarDockChanged);
            tsmiDockChild.Checked = m_dsDock == DockStyle.Right;
            tsmiDockChild.Tag = DockStyle.Right;

            tsmiDockMain.DropDown.Items.Add(tsmiDockChild);

            tsmiDockChild = new ToolStripMenuItem("Top", null, OnStatusBarDockChanged);
            tsmiDockChild.Checked = m_dsDock == DockStyle.Top;
            tsmiDockChild.Tag = DockStyle.Top;

            tsmiDockMain.DropDown.Items.Add(tsmiDockChild);

            tsmiDockChild = new ToolStripMenuItem("Bottom", null, OnStatusBarDockChanged);
            tsmiDockChild.Checked = m_dsDock == DockStyle.Bottom;
            tsmiDockChild.Tag = DockStyle.Bottom;

            tsmiDockMain.DropDown.Items.Add(tsmiDockChild);

            this.ContextMenuStrip.Items.Add(tsmiDockMain);

            ToolStripMenuItem tsmiAlwaysOnTop = new ToolStripMenuItem("Always on top", null, OnAlwaysOnTopCheckedChanged);
            tsmiAlwaysOnTop.Checked = m_bAlwaysOnTop;

            this.ContextMenuStrip.Items.Add(tsmiAlwaysOnTop);
            this.ContextMenuStrip.Items.Add("Hide", null, OnStatusBarHide);
            this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            // This item has no click handler, so choosing it only closes the menu.
            this.ContextMenuStrip.Items.Add("Cancel");
        } //AddCommonCMSItems

        /// <summary>
        /// Measures a column and splits its width into left text width, right text width and the
        /// gap between them. Each side's width is its widest visible text (or test string) plus 2.
        /// The column is their sum plus the icon offset, unless the caption plus offset plus 2 is
        /// wider; the surplus then becomes the gap. E.g. icon 20, left 50, right 30, caption 100:
        /// widths 52 and 32, sum 104 is below 122, so the column is 122 and the gap 18.
        /// </summary>
        private int CalcColumnWidth(int iCol, string sTestLeft, string sTestRight, out int iLeftWidth, out int iRightWidth, out int iSpace)
        {
            SizeF size;

            // retrieve column required column and its properties
            Panel panelColumn = (Panel)this.flowLayoutPanel.Controls["Column" + iCol.ToString()];
            KeyValuePair<bool, bool> kvpColumn = (KeyValuePair<bool, bool>)panelColumn.Tag;

            int iIconOffset = kvpColumn.Value ? 20 : 0;
            int iColumnWidth;
            int index;

            Size widths = new Size(0, 0);
            Size colwidths = new Size(0, 0);
            Size space = new Size(0, 0);

            // CreateGraphics gives a drawing surface for this control so that MeasureString can
            // measure text; the using block releases it.
            using (Graphics g = this.CreateGraphics())
            {
                // get the caption width
                size = g.MeasureString(panelColumn.Controls["lblCaption"].Text, panelColumn.Controls["lblCaption"].Font);
                if (size.Width > colwidths.Width)
                    colwidths.Width = (int)size.Width;

                // get the provided test strings
                size = g.MeasureString(sTestLeft, panelColumn.Font);
                if (size.Width > widths.Width)
                    widths.Width = (int)size.Width;

                size = g.MeasureString(sTestRight, panelColumn.Font);
                if (size.Width > space.Width)
                    space.Width = (int)size.Width;

                index = 0;
                while (panelColumn.Controls.ContainsKey("lblRowLeft" + index.ToString()))
                {
                    // Left and right visibility are checked separately, although the menu handlers
                    // always toggle them together.
                    if (panelColumn.Controls["lblRowLeft" + index.ToString()].Visible == true)
                    {
                        size = g.MeasureString(panelColumn.Controls["lblRowLeft" + index.ToString()].Text, panelColumn.Controls["lblRowLeft" + index.ToString()].Font);
                        if (size.Width > widths.Width)
                            widths.Width = (int)size.Width;
                    } //if visible

                    if (panelColumn.Controls["lblRowRight" + index.ToString()].Visible == true)
                    {
                        size = g.MeasureString(panelColumn.Controls["lblRowRight" + index.ToString()].Text, panelColumn.Controls["lblRowRight" + index.ToString()].Font);
                        if (size.Width > space.Width)
                            space.Width = (int)size.Width;
                    } //if visible

                    index++;
                } //while
            } //using

            // add padding
            widths.Width += 2;
            space.Width += 2;
            colwidths.Width += iIconOffset + 2;

            // establish column width
            iColumnWidth = widths.Width + space.Width + iIconOffset;

            if (colwidths.Width > iColumnWidth)
                iColumnWidth = colwidths.Width;

            // This is zero unless the caption forced the column wider than its rows.
            iSpace = iColumnWidth - (widths.Width + space.Width + iIconOffset);

            iLeftWidth = widths.Width;
            iRightWidth = space.Width;

            return iColumnWidth;
        } //CalcColumnWidth

        /// <summary>
        /// Returns the widest column width and the tallest column height over all columns; each
        /// height is 16 + 14 per visible row + 4, so columns with 2 and 5 visible rows give 90.
        /// </summary>
        private Size CalcMaxColSize()
        {
            Size sizeMaxRow = new Size(0, 0);

            for (int col = 0; this.flowLayoutPanel.Controls.ContainsKey("Column" + col.ToString()); col++)
            {
                Panel panelColumn = (Panel)this.flowLayoutPanel.Controls["Column" + col.ToString()];

                // record the maximum column width
                if (panelColumn.Width > sizeMaxRow.Width)
                    sizeMaxRow.Width = panelColumn.Width;

                // record the maximum row count
                int iColRows = 16;

                int index = 0;
                while (panelColumn.Controls.ContainsKey("lblRowLeft" + index.ToString()))
                {
                    if (panelColumn.Controls["lblRowLeft" + index.ToString()].Visible == true)
                        iColRows += 14;

                    index++;
                }

                iColRows += 4;
                if (iColRows > sizeMaxRow.Height)
                    sizeMaxRow.Height = iColRows;
            }

            return sizeMaxRow;
        } //CalcMaxColSize

        /// <summary>
        /// Besides the usual disposal, signals the clock thread to leave its loop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();

            m_mreQuit.Set();

            base.Dispose(disposing);
        } //Dispose

        /// <summary>
        /// Win32 call used by AlwaysOnTop; the flags are marshalled as a 32-bit unsigned value.
        /// </summary>
        [DllImport("user32")]
        private static extern int SetWindowPos(IntPtr pWnd, IntPtr hWndInsertAfter,
            int x, int y, int cx, int cy,
            [MarshalAs(UnmanagedType.U4)]WindowFlags flags);

        /// <summary>
        /// Runs on the background thread. WaitOne(250) waits up to 250 ms and returns true once
        /// m_mreQuit is set, which ends the loop. Frame updates are sent to the UI thread with
        /// Invoke only while some clock is listed, and a failed Invoke is ignored so the loop keeps
        /// running.
        /// </summary>
        private void ClockAnimationThread()
        {
            try
            {
                while (!m_mreQuit.WaitOne(250))
                {
                    if (m_listClocks.Count > 0)
                    {
                        try
                        {
                            Invoke(new MethodInvoker(UpdateClocks));
                        }
                        catch (Exception)
                        {
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread and advances each listed clock by one frame. The Tag counts 0 to
        /// 27 and the image index is Tag + 7, so frames run from index 7 to 34; e.g. Tag 27 shows
        /// index 34 and wraps the Tag to 0.
        /// </summary>
        private void UpdateClocks()
        {
            try
            {
                lock (m_listClocks)
                {
                    for (int index = 0; index < m_listClocks.Count; index++)
                    {
                        // Only labels with an int Tag are animated; SetFieldRow sets the Tag to 0
                        // when it adds a label to this list.
                        if (typeof(int).IsInstanceOfType(m_listClocks[index].Tag))
                        {
                            int iIcon = (int)m_listClocks[index].Tag;
                            m_listClocks[index].Tag = (iIcon + 1) % 28;
                            m_listClocks[index].ImageIndex = iIcon + 7;
                            m_listClocks[index].Refresh();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region MiStatusBar control generated code
        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel;
        private ImageList imageList;

        /// <summary>
        /// The flow panel fills the control, and the image list keys are set in the order the
        /// StatusBarIcons values index, with magenta drawn as transparent.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiStatusBar));
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(785, 104);
            this.flowLayoutPanel.TabIndex = 0;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList.Images.SetKeyName(0, "iconNull.ico");
            this.imageList.Images.SetKeyName(1, "GreenTemp.ico");
            this.imageList.Images.SetKeyName(2, "BlueTemp.ico");
            this.imageList.Images.SetKeyName(3, "RedTemp.ico");
            this.imageList.Images.SetKeyName(4, "OK.ico");
            this.imageList.Images.SetKeyName(5, "NotOK.ico");
            this.imageList.Images.SetKeyName(6, "Clock.ico");
            this.imageList.Images.SetKeyName(7, "01.bmp");
            this.imageList.Images.SetKeyName(8, "02.bmp");
            this.imageList.Images.SetKeyName(9, "03.bmp");
            this.imageList.Images.SetKeyName(10, "04.bmp");
            this.imageList.Images.SetKeyName(11, "05.bmp");
            this.imageList.Images.SetKeyName(12, "06.bmp");
            this.imageList.Images.SetKeyName(13, "07.bmp");
            this.imageList.Images.SetKeyName(14, "08.bmp");
            this.imageList.Images.SetKeyName(15, "09.bmp");
            this.imageList.Images.SetKeyName(16, "10.bmp");
            this.imageList.Images.SetKeyName(17, "11.bmp");
            this.imageList.Images.SetKeyName(18, "12.bmp");
            this.imageList.Images.SetKeyName(19, "13.bmp");
            this.imageList.Images.SetKeyName(20, "14.bmp");
            this.imageList.Images.SetKeyName(21, "15.bmp");
            this.imageList.Images.SetKeyName(22, "16.bmp");
            this.imageList.Images.SetKeyName(23, "17.bmp");
            this.imageList.Images.SetKeyName(24, "18.bmp");
            this.imageList.Images.SetKeyName(25, "19.bmp");
            this.imageList.Images.SetKeyName(26, "20.bmp");
            this.imageList.Images.SetKeyName(27, "21.bmp");
            this.imageList.Images.SetKeyName(28, "22.bmp");
            this.imageList.Images.SetKeyName(29, "23.bmp");
            this.imageList.Images.SetKeyName(30, "24.bmp");
            this.imageList.Images.SetKeyName(31, "25.bmp");
            this.imageList.Images.SetKeyName(32, "26.bmp");
            this.imageList.Images.SetKeyName(33, "27.bmp");
            this.imageList.Images.SetKeyName(34, "28.bmp");
            // 
            // MiStatusBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel);
            this.Name = "MiStatusBar";
            this.Size = new System.Drawing.Size(785, 104);
            this.ResumeLayout(false);

        } //InitializeComponent
        #endregion
    } //MiStatusBar
} //Norrato.TOFDS.UserInterface.UserControls
