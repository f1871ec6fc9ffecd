/*
 * Shows a list of objects as rows in one or more DataGridViews stacked inside a scrolling panel,
 * under two shared heading grids: a group heading row for column blocks and a field heading row.
 * SetColumns builds the heading columns from DisplayField entries and mirrors them into every
 * sample grid. AddItem, UpdateItem and RemoveItem then find rows by the object held in each row's
 * Tag. OnColumnWidthChanged and OnSize keep column widths, scroll bars and container positions in
 * step. Edits are validated and reported through ContainedObjectChanged, while context menus,
 * clipboard, drag and drop and the row/column toolstrip raise events for the host, and nearly
 * every method walks the shared m_sampleGrids list.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using Norrato.TOFDS.GlobalObject;


#endregion Using directives

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// A composite grid control; most methods assume each sample grid has the same columns in the
    /// same order as dataGridViewSampleHeadings, and they detach CellValueChanged, RowsAdded or
    /// ColumnWidthChanged while writing values themselves so their own handlers do not run again on
    /// those writes.
    /// </summary>
    public class ContainedObjectDisplay : UserControl
    {
        /// <summary>
        /// One 1x1 bitmap shared by every instance; OnCellPainting compares a cell's Value to this
        /// exact instance by reference and, on a match, paints the cell as blank, the same as a
        /// cell with no Tag.
        /// </summary>
        private static Bitmap constBlankBitmap = new Bitmap(1, 1);
        /// <summary>
        /// A single style shared by every Link image column in every instance; the constructor sets
        /// its alignment to MiddleCenter, and because it is shared, any change to it shows in all
        /// image columns at once.
        /// </summary>
        private static DataGridViewCellStyle constImageStyle = new DataGridViewCellStyle();

        /// <summary>
        /// Position of the last mouse press; the mouse move and mouse up handlers compare against
        /// it to tell a click from a drag.
        /// </summary>
        private int m_iLastX = -1;
        /// <summary>
        /// Holds row height times row index plus the in-cell Y, so it is a Y in the grid's row
        /// space and not a screen coordinate.
        /// </summary>
        private int m_iLastY = -1;
        /// <summary>
        /// Keys passed to Localization for the labels drawn in OnPaint and for the warning boxes
        /// raised by OnCellValidated.
        /// </summary>
        private enum MsgIds
        {
            HeaderProject,
            HeaderPath,
            ValidationCaption,
            /// <summary>
            /// Chosen when only a lower bound applies (Max is double.MaxValue); the box gets the
            /// entered value and the minimum.
            /// </summary>
            ValidationMessageMin,
            /// <summary>
            /// Chosen when only an upper bound applies (Min is double.MinValue); the box gets the
            /// entered value and the maximum.
            /// </summary>
            ValidationMessageMax,
            /// <summary>
            /// Chosen when both bounds apply; the box gets the value, the minimum and the maximum.
            /// </summary>
            ValidationMessage,
            /// <summary>
            /// Shown when text in a numeric column does not parse as a double; the box gets the
            /// rejected text.
            /// </summary>
            ValidationMessageNumeric,
            ValidationCaptionTime,
            /// <summary>
            /// Shown when a time cell does not parse with the exact pattern HH:mm.
            /// </summary>
            ValidationMessageTime,
            /// <summary>
            /// Shown when an Integer field holds text that parses as a double but not as an int,
            /// such as 2.5.
            /// </summary>
            ValidationMessageInteger
        } ;

        /// <summary>
        /// One extra context-menu entry registered by AddContextMenuItem. The same name is used as
        /// the menu text and as the key that OnGridCellRMBAdditionalMethod matches against the
        /// clicked MenuItem's Text.
        /// </summary>
        class AdditionalContextMenuItem
        {
            public string sName;
            /// <summary>
            /// Field indices that do not count the line-number column; an empty list shows the
            /// entry on every column.
            /// </summary>
            public List<int> arrCols;
            /// <summary>
            /// Called with a ContainedObjectEventArgs built from the clicked cell and the selected
            /// row objects.
            /// </summary>
            public ContainedObjectEventHandler evtHandler;
            /// <summary>
            /// When true, the entry is left out of the menu while the grid is ReadOnly.
            /// </summary>
            public bool bHideWhenReadOnly;
            /// <summary>
            /// Passed back to the handler as the value of a key/value pair whose key is the entry
            /// name, "::" and the clicked cell's value.
            /// </summary>
            public object objAdditional;
        }
        /// <summary>
        /// Kept in registration order, which is also the order the entries appear at the top of the
        /// context menu.
        /// </summary>
        private List<AdditionalContextMenuItem> m_listAdditionalMenuItems = new List<AdditionalContextMenuItem>();


        // Public delegates / methods
        public class CreateRowEventArgs : System.EventArgs
        {
            /// <summary>
            /// Row index at which the host should create the new object or objects.
            /// </summary>
            public int iInsertPos;
            /// <summary>
            /// Tag of the row the toolbar uses as a template; left null when the grid has no data
            /// row to copy.
            /// </summary>
            public object ObjectTemplate;
            /// <summary>
            /// Copied from the row/column toolstrip's row count by CreateTemplateRows; not set by
            /// the constructors.
            /// </summary>
            public int NumberOfRows;
            /// <summary>
            /// True when the toolbar asked for added rows whose numeric values count up from the
            /// template.
            /// </summary>
            public bool IncrementValues;
            /// <summary>
            /// The grid the request came from, so the host can tell which sample grid is meant.
            /// </summary>
            public DataGridView Grid;
            /// <summary>
            /// Callback the host calls with the object it created; OnRowsAdded uses it to store the
            /// object in the row Tag and replay a double-click.
            /// </summary>
            public CreateRowPostInvoke PostInvoke;

            /// <summary>
            /// Leaves Grid and PostInvoke null; used by CreateTemplateRows, which fills the other
            /// fields itself.
            /// </summary>
            public CreateRowEventArgs(int _insertionRow) : this(_insertionRow, null, null)
            {
            }

            /// <summary>
            /// Used where no post-creation step is needed, such as Insert from the context menu.
            /// </summary>
            public CreateRowEventArgs(int _insertionRow, DataGridView _dataGrid) : this(_insertionRow, _dataGrid, null)
            {
            }

            /// <summary>
            /// The full constructor; ObjectTemplate, NumberOfRows and IncrementValues keep their
            /// defaults of null, 0 and false.
            /// </summary>
            public CreateRowEventArgs(int _insertionRow, DataGridView _dataGrid, CreateRowPostInvoke _postInvoke) : base()
            {
                iInsertPos = _insertionRow;
                Grid = _dataGrid;
                PostInvoke = _postInvoke;
            }
        }

        /// <summary>
        /// Identifies one sample grid; the same instance is stored in the grid's Tag and in its
        /// container's Tag, and AddItem finds grids by comparing references, so callers must pass
        /// the same GridKey object each time.
        /// </summary>
        public class GridKey
        {
            public object KeyObject;
            /// <summary>
            /// Becomes the DropDownPanel title once more than one grid is shown.
            /// </summary>
            public string Caption;
            /// <summary>
            /// Optional control placed in the grid's title bar; its left edge is set so that its
            /// right edge lines up with the end of the first six columns, and RemoveAllItems, Clear
            /// and Dispose dispose it.
            /// </summary>
            public Control BarControl;

            public GridKey(Object key, string caption, Control barctrl)
            {
                KeyObject = key;
                Caption = caption;
                BarControl = barctrl;
            }
        }

        /// <summary>
        /// The callers in this control ignore the return value; a created object comes back through
        /// CreateRowEventArgs.PostInvoke or through later AddItem calls.
        /// </summary>
        public delegate object CreateRowEventHandler(object sender, EventArgs e);
        /// <summary>
        /// A public delegate field rather than an event; OnRowsAdded does nothing while it is null,
        /// and toolbar and Insert actions route every new-row request through it.
        /// </summary>
        public CreateRowEventHandler CreateRow;

        /// <summary>
        /// Receives the object the host created for a pending row.
        /// </summary>
        public delegate void CreateRowPostInvoke(object _result);

        /// <summary>
        /// When set, it can replace or reorder the array of row objects before OnStartDragDrop
        /// hands it to DoDragDrop.
        /// </summary>
        public PreProcessObjectListDelegate PreProcessObjectList = null;

        /// <summary>
        /// Raised when data in the container format is copied onto a row, either from the drop menu
        /// or by a paste.
        /// </summary>
        public event ContainerEventHandler CopyContainers = null;
        /// <summary>
        /// Raised when data in the container format is moved onto the row under the drop point.
        /// </summary>
        public event ContainerEventHandler MoveContainers = null;
        /// <summary>
        /// Raised for copies of contained objects, whether dropped or pasted; plain clipboard text
        /// also arrives here, split into lines and flagged with ExternalSource.
        /// </summary>
        public event ContainerEventHandler CopyContainedObjects = null;
        /// <summary>
        /// Raised when contained objects are moved onto the row under the drop point.
        /// </summary>
        public event ContainerEventHandler MoveContainedObjects = null;
        /// <summary>
        /// Raised by Delete, Backspace, Cut and the Delete menu item with the distinct row objects;
        /// the control itself removes no rows, so the host is expected to call RemoveItem.
        /// </summary>
        public event ContainerEventHandler RemoveContainedObjects = null;
        /// <summary>
        /// Raised on a double-click in a row that already has an object, with the clicked field
        /// index, its value and the selected row objects.
        /// </summary>
        public event ContainedObjectEventHandler ContainedObjectDoubleClick;
        /// <summary>
        /// Raised after an edited cell passes validation; it can be raised through a worker thread
        /// that invokes back onto the UI thread.
        /// </summary>
        public event ContainedObjectEventHandler ContainedObjectChanged;
        /// <summary>
        /// Raised just before the context menu is shown; a handler may change the menu or set
        /// Cancel to stop it appearing.
        /// </summary>
        public event ShowContextMenuEventHandler ShowContextMenu = null;

        /// <summary>
        /// Reading gives the stored flag; setting pushes the value into every sample grid and then
        /// lays the control out again.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_bReadonly;
            }
            set
            {
                SetReadOnly(value);
            }
        }

        private bool m_disableSelection = false;
        /// <summary>
        /// When true, every sample grid clears its selection as soon as it changes; grids created
        /// later pick up the handler in AddContainedObjectGrid.
        /// </summary>
        public bool DisableSelection
        {
            get
            {
                return m_disableSelection;
            }
            set
            {
                // Acts only on a real change, so the SelectionChanged handler is never attached
                // twice to the same grid.
                if (m_disableSelection != value)
                {
                    m_disableSelection = value;

                    if (m_disableSelection)
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                            kvp.Key.SelectionChanged += new System.EventHandler(this.OnGridSelectionChanged);
                    }
                    else
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                            kvp.Key.SelectionChanged -= new System.EventHandler(this.OnGridSelectionChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Clears any selection the user makes; attached only while DisableSelection is true.
        /// </summary>
        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                ((DataGridView)sender).ClearSelection();
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Marshals onto each grid's own thread when needed; read-only also stops the user adding
        /// or deleting rows in that grid.
        /// </summary>
        private void SetReadOnly(bool value)
        {
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.InvokeRequired)
                {
                    // The lambda captures kvp and value, and Invoke runs it synchronously, so it
                    // sees the values of this loop pass.
                    kvp.Key.Invoke((Action)delegate
                    {
                        kvp.Key.ReadOnly = value;
                        kvp.Key.AllowUserToAddRows = !value;
                        kvp.Key.AllowUserToDeleteRows = !value;
                    });
                }
                else
                {
                    kvp.Key.ReadOnly = value;
                    kvp.Key.AllowUserToAddRows = !value;
                    kvp.Key.AllowUserToDeleteRows = !value;
                }
            }

            // For checking how we change row headers
            m_bReadonly = value;
            // Turning AllowUserToAddRows on or off adds or removes the empty new row, which
            // changes each grid's height, so the layout is redone.
            OnSize(null, null);
        }

        private Font m_fontHeading = null;
        /// <summary>
        /// Falls back to the control's Font when no heading font was set; the toolstrip offsets are
        /// measured in this font.
        /// </summary>
        public Font FontHeading
        {
            get
            {
                return m_fontHeading == null ? Font : m_fontHeading;
            }
            // Applies the font to the field heading grid and to the column header style of every
            // sample grid that already exists.
            set
            {
                m_fontHeading = value;
                dataGridViewSampleHeadings.ColumnHeadersDefaultCellStyle.Font = value;
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnHeadersDefaultCellStyle.Font = value;
            }
        }

        private Color m_clrHeading = Color.Empty;
        /// <summary>
        /// Heading text colour; AddContainedObjectGrid copies it into new grids, and the setter
        /// pushes it into existing ones.
        /// </summary>
        public Color ColourHeading
        {
            get
            {
                return m_clrHeading;
            }
            set
            {
                m_clrHeading = value;
                dataGridViewSampleHeadings.ColumnHeadersDefaultCellStyle.ForeColor = value;
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnHeadersDefaultCellStyle.ForeColor = value;
            }
        }

        private ToolStrip m_toolStrip = null;
        /// <summary>
        /// A host-supplied extra toolstrip shown next to the row/column toolstrip.
        /// </summary>
        public ToolStrip ToolStrip
        {
            get
            {
                return m_toolStrip;
            }
            set
            {
                SetToolStrip(value);
            }
        }

        /// <summary>
        /// Takes ownership of the new strip: the previous one is removed and disposed along with
        /// its item images, and the new one is sized to its items and placed on the same line as
        /// the row/column toolstrip.
        /// </summary>
        private void SetToolStrip(ToolStrip value)
        {
            // Marshals onto the thread that owns the row/column toolstrip before touching any
            // controls.
            if (m_rowcolToolStrip.InvokeRequired)
            {
                m_rowcolToolStrip.Invoke((MethodInvoker)delegate { SetToolStrip(value); });
                return;
            }

            // Layout is suspended so the removal, addition and moves below cause one layout pass
            // at ResumeLayout.
            this.SuspendLayout();

            // Clean up current tool strip
            if (m_toolStrip != null && !m_toolStrip.IsDisposed)
            {
                Controls.Remove(m_toolStrip);
                foreach (ToolStripItem tsi in m_toolStrip.Items)
                {
                    if (tsi.Image != null)
                    {
                        tsi.Image.Dispose();
                        tsi.Image = null;
                    }
                }
                m_toolStrip.Dispose();
            }

            // Assign new tool strip
            m_toolStrip = value;

            // The height of "XX" in the heading font gives the vertical offset, so both toolstrips
            // sit one text line below the top of the control.
            Graphics g = this.CreateGraphics();
            SizeF size = g.MeasureString("XX", FontHeading);
            g.Dispose();

            // Place new tool strip correctly
            if (m_toolStrip != null && m_toolStrip.Items.Count > 0)
            {
                // Sums the widths of the items to get the strip width.
                int iWidth = 0;
                foreach (ToolStripItem tsi in m_toolStrip.Items)
                {
                    if (typeof(ToolStripButton).IsInstanceOfType(tsi) == true)
                        iWidth += tsi.Width;                    
                    else
                        iWidth += tsi.Width;
                }
                // Adds 21 pixels of padding to the summed width; for example, items of 23, 23 and
                // 60 give a strip 127 pixels wide.
                m_toolStrip.Width = iWidth + 21;
                Controls.Add(m_toolStrip);
                m_toolStrip.BackColor = Color.Transparent;

                // With no Project the strip is anchored top-left at x = 3; with a Project it is
                // anchored top-right just left of the row/column toolstrip.
                if (String.IsNullOrEmpty(Project) == true)
                {
                    m_toolStrip.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
                    m_toolStrip.Location = new Point(3, (int)size.Height + 2);
                }
                else
                {
                    m_toolStrip.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                    m_toolStrip.Location = new Point(m_rowcolToolStrip.Left - iWidth, (int)size.Height + 2);
                }
                m_toolStrip.Tag = this;
            }

            // With no Project the row/column toolstrip moves to 3 pixels right of the new strip,
            // or to x = 3 when the strip was cleared.
            if (String.IsNullOrEmpty(Project) == true && m_rowcolToolStrip != null)
            {                
                m_rowcolToolStrip.Location = new Point(
                    m_toolStrip == null ? 3 : m_toolStrip.Right + 3, (int)size.Height + 2);
            }

            // Passing true makes the pending layout run now.
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Enable/Disable the undo part of the row/col toolstrip
        /// </summary>
        public bool EnableUndo
        {
            set
            {
                // Passed straight to the row/column toolstrip, which must already exist; the
                // constructor creates it.
                m_rowcolToolStrip.EnableUndo = value;
            }
        }

        /// <summary>
        /// Enable/Disable the redo part of the row/col toolstrip
        /// </summary>
        public bool EnableRedo
        {
            set
            {
                m_rowcolToolStrip.EnableRedo = value;
            }
        }

        private bool m_bLineNumbers = false;
        /// <summary>
        /// Adds or removes a numbering column at index 0 of both heading grids and of every sample
        /// grid.
        /// </summary>
        public bool LineNumbers
        {
            get
            {
                return m_bLineNumbers;
            }
            set
            {
                if (value != m_bLineNumbers)
                {
                    m_bLineNumbers = value;
                    // Removal assumes column 0 of every grid is the numbering column.
                    if (!value)
                    {
                        // Remove "line number" column
                        if (dataGridViewGroupHeadings.Columns.Count > 0)
                            dataGridViewGroupHeadings.Columns.RemoveAt(0);
                        if (dataGridViewSampleHeadings.Columns.Count > 0)
                            dataGridViewSampleHeadings.Columns.RemoveAt(0);

                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            if (kvp.Key.Columns.Count > 0)
                                kvp.Key.Columns.RemoveAt(0);

                        }


                    }
                    else
                    {
                        // Add "line number" column
                        AddRowHeaders();
                        // The count does not restart for each grid, so grids with 3 and 2 rows are
                        // numbered 1 to 3 and 4 to 5.
                        int i = 1;

                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            for (int iRow = 0; iRow < kvp.Key.Rows.Count; iRow++)
                            {
                                // Value is what is displayed and Tag holds the same number, so the
                                // restore-from-Tag logic in OnCellValidated has a value.
                                kvp.Key.Rows[iRow].Cells[0].Value = i;
                                kvp.Key.Rows[iRow].Cells[0].Tag = i++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drawn right-aligned at the top by OnPaint, and only when Project is set.
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// A non-empty Project changes the layout: both toolstrips anchor to the right and OnPaint
        /// draws the project labels.
        /// </summary>
        public string Project
        {
            get;
            set;
        }

        /// <summary>
        /// Drawn on a second line just above the group headings, and only when Project is set.
        /// </summary>
        public string ProjectPath
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a copy of the field list; reading it before any SetColumns call throws, because
        /// m_Columns is still null.
        /// </summary>
        public DisplayField[] Columns
        {
            get
            {
                return m_Columns.ToArray();
            }
            set
            {
                SetColumns(value);
            }
        }

        /// <summary>
        /// Rebuilds the heading columns from the fields and brings every existing sample grid into
        /// line, keeping matching columns so their cell values survive, then lays out the group
        /// heading row and recomputes the widths.
        /// </summary>
        public void SetColumns(DisplayField[] value)
        {
            // Marshals to the UI thread and returns, so the rest always runs on the thread that
            // owns the grids.
            if (dataGridViewGroupHeadings.InvokeRequired)
            {
                dataGridViewGroupHeadings.Invoke((MethodInvoker)delegate { SetColumns(value); });
                return;
            }

            try
            {
                DataGridViewColumn col;
                // Placeholder only; it is replaced whenever a new block starts.
                DataGridViewColumn colBlock = new DataGridViewColumn();


                // Remove events so we can amend the Width
                dataGridViewGroupHeadings.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                // The handler is reattached in the finally block, so an exception cannot leave the
                // grids without width syncing.
                dataGridViewSampleHeadings.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);

                // Set the Display Fields
                m_Columns = new List<DisplayField>();
                // From here on, field i maps to grid column i, or i + 1 when line numbers are on;
                // OnCellValidated, UpdateItem and UpdateCell all rely on this mapping.
                m_Columns.AddRange(value);

                // Clear the columns and the values
                dataGridViewGroupHeadings.Columns.Clear();
                // The sample grids are not cleared; their columns are reconciled below so existing
                // rows keep their cells.
                dataGridViewSampleHeadings.Columns.Clear();

                // The grid column position the next field will occupy; it starts at 1 when the
                // numbering column is present.
                int index = 0;

                // Create the row header column
                if (m_bLineNumbers)
                {
                    AddRowHeaders();
                    index++;
                }

                // Remove any superfluous columns
                int iColCount = 0;
                // Removes each sample-grid column whose Tag matches no new field Key; for example,
                // tags A, B, C with new keys A and C drop B.
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    for (int i = index; i < kvp.Key.Columns.Count; i++)
                    {
                        int j = 0;
                        for (; j < value.Length; j++)
                        {
                            // Compares the column Tag with the field Key as strings, so a column
                            // with a null Tag would throw here and end the rebuild early.
                            if (kvp.Key.Columns[i].Tag.ToString() == value[j].Key)
                                break;
                        }
                        if (j == value.Length)
                            kvp.Key.Columns.RemoveAt(i--);
                    }
                }

                // Create the columns
                string block = null;
                foreach (DisplayField df in value)
                {
                    // Setup the sample
                    DisplayFieldType type = (df.TypeCode & ~DisplayFieldType.Hidden & ~DisplayFieldType.ReadOnly);
                    switch (type)
                    {
                        case DisplayFieldType.TrueOrFalse:
                            col = new DataGridViewCheckBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            break;
                        case DisplayFieldType.ValueList:
                            // Items are df.Values, shown by their Name and stored by their Value;
                            // UpdateCell and OnCellValidated treat these items as ListItemHolder.
                            col = new DataGridViewComboBoxColumn();
                            ((DataGridViewComboBoxColumn)col).DisplayMember = "Name";
                            ((DataGridViewComboBoxColumn)col).ValueMember = "Value";
                            ((DataGridViewComboBoxColumn)col).Items.AddRange(df.Values);
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            break;
                        case DisplayFieldType.Integer:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            // Group separators with at least one digit, so 1234567 shows as
                            // "1,234,567".
                            col.DefaultCellStyle.Format = "#,###,###,##0";
                            break;
                        case DisplayFieldType.Tenths:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            // One decimal place, so 12.34 shows as "12.3".
                            col.DefaultCellStyle.Format = "#,###,###,##0.0";
                            break;
                        case DisplayFieldType.Hundredths:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            col.DefaultCellStyle.Format = "#,###,###,##0.00";
                            break;
                        case DisplayFieldType.Thousandths:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            col.DefaultCellStyle.Format = "#,###,###,##0.000";
                            break;
                        case DisplayFieldType.Double:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            // Fixed-point using the culture's default number of decimals.
                            col.DefaultCellStyle.Format = "F";
                            break;
                        case DisplayFieldType.Scientific:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            // Scientific notation with six decimals, so 1234.5 shows as
                            // "1.234500E+003".
                            col.DefaultCellStyle.Format = "E";
                            break;
                        case DisplayFieldType.Link:
                            // Link fields show an image thumbnail that UpdateCell builds through
                            // the field's editor.
                            col = new DataGridViewImageColumn();
                            // Set up as editable 
                            col.DefaultCellStyle = constImageStyle;
                            break;
                        case DisplayFieldType.TimeInterval:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            col.DefaultCellStyle.Format = "HH:ss";
                            break;
                        default:
                            col = new DataGridViewTextBoxColumn();
                            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                            break;
                    }

                    // A non-zero field alignment overrides the type default; zero means NotSet.
                    if (df.Alignment != 0)
                        col.DefaultCellStyle.Alignment = df.Alignment;

                    // Hidden fields keep their column so the indices stay aligned; only its
                    // visibility changes.
                    if ((df.TypeCode & DisplayFieldType.Hidden) == DisplayFieldType.Hidden)
                        col.Visible = false;

                    if ((df.TypeCode & DisplayFieldType.ReadOnly) == DisplayFieldType.ReadOnly)
                        col.ReadOnly = true;

                    // The block is the part of the Key before the first "::"; for example,
                    // "B;12;0;Name::Conc" gives the block "B;12;0;Name", and a Key with no "::"
                    // gives an empty block.
                    string sBlockDef = String.IsNullOrEmpty(df.Key) == true ? String.Empty :
                        df.Key.IndexOf("::") >= 0 ? df.Key.Substring(0, df.Key.IndexOf("::")) : String.Empty;

                    // Create the block column
                    if (String.Compare(block, sBlockDef) != 0)
                    {
                        colBlock = new DataGridViewTextBoxColumn();
                        // Group columns do not auto-size; OnColumnWidthChanged sets their widths
                        // to span their fields.
                        colBlock.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                        colBlock.FillWeight = 20;
                        colBlock.Name = "colHeader" + sBlockDef;
                        colBlock.Tag = sBlockDef;
                        colBlock.SortMode = DataGridViewColumnSortMode.NotSortable;

                        // Text after the first ';' is the mass, and text after the next ';' is the
                        // name. For example, "B;44;1;Water" gives the name "Water", "B;44;0;Water"
                        // gives "Water [Mass = 44]", "B;0;0;Water" gives "Water [TIC]", and "B;0"
                        // falls back to "B;0".
                        string sMass = string.Empty;
                        string sName = string.Empty;
                        if (sBlockDef.IndexOf(';') >= 0)
                        {
                            sMass = sBlockDef.Substring(sBlockDef.IndexOf(';') + 1);

                            if (sMass.IndexOf(';') >= 0)
                            {
                                sName = sMass.Substring(sMass.IndexOf(';') + 1);
                                sMass = sMass.Substring(0, sMass.IndexOf(';'));
                            }
                        }
                        // A "1;" prefix means the name is shown as-is, without the mass or the "
                        // [TIC]" suffix.
                        if (sName.StartsWith("1;") == true)
                        {
                            sName = sName.Substring(2);
                            if (String.IsNullOrEmpty(sName) == true)
                                sName = sBlockDef;
                        }
                        else
                        {
                            if (sName.StartsWith("0;") == true)
                                sName = sName.Substring(2);

                            // A mass of "0" or empty counts as no mass.
                            if (String.IsNullOrEmpty(sMass) == false && String.Compare(sMass, "0") != 0)
                            {
                                if (String.IsNullOrEmpty(sName) == true)
                                    sName = sMass;
                                else
                                    sName = sName + " [Mass = " + sMass + "]";
                            }
                            else if (String.IsNullOrEmpty(sName) == false)
                                sName = sName + " [TIC]";
                            else
                                sName = sBlockDef;
                        }
                        // An empty header gets a single space so the header cell keeps its height.
                        colBlock.HeaderText = sName + (String.IsNullOrEmpty(sName) == true ? " " : String.Empty);
                        colBlock.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        if (String.IsNullOrEmpty(sName) == false)
                        {
                            colBlock.ToolTipText = sName;
                            // Counts only blocks with a visible name; this count decides below
                            // whether the group heading row is shown.
                            ++iColCount;
                        }

                        // Add block column to ColumnHeader
                        dataGridViewGroupHeadings.Columns.Add(colBlock);

                        // Remembered so the following fields of the same block reuse this group
                        // column.
                        block = sBlockDef;
                    }

                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    col.FillWeight = 20;
                    // The header shows the part of the Caption after the first "::", or the whole
                    // Caption when it has none.
                    col.HeaderText = String.IsNullOrEmpty(df.Caption) == true ? String.Empty :
                        df.Caption.IndexOf("::") >= 0 ? df.Caption.Substring(df.Caption.IndexOf("::") + 2) : df.Caption;
                    col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    // Spaces in the Key become underscores in the column name; the Tag keeps the
                    // raw Key.
                    col.Name = "colVariable" + (String.IsNullOrEmpty(df.Key) == true ? String.Empty : df.Key.Replace(" ", "_"));
                    // The Tag holds the raw Key; the reconciliation above and OnColumnWidthChanged
                    // both match columns by it.
                    col.Tag = df.Key;
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;

                    // Add to the headings
                    dataGridViewSampleHeadings.Columns.Add(col);

                    // Add to the sample grids
                    foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    {
                        // Inserts a column at this position unless the one already there has the
                        // same Key, so unchanged fields keep their values; a new column starts
                        // with empty cells.
                        if (index >= kvp.Key.Columns.Count || kvp.Key.Columns[index].Tag.ToString() != df.Key)
                        {
                            // A column cannot belong to two grids, so a fresh instance of the same
                            // type is made and its settings are copied over.
                            DataGridViewColumn colSample = (DataGridViewColumn)Activator.CreateInstance(col.GetType());

                            colSample.DefaultCellStyle.Alignment = col.DefaultCellStyle.Alignment;
                            colSample.DefaultCellStyle.Format = col.DefaultCellStyle.Format;
                            if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(col) == true)
                            {
                                ((DataGridViewComboBoxColumn)colSample).DisplayMember = ((DataGridViewComboBoxColumn)col).DisplayMember;
                                ((DataGridViewComboBoxColumn)colSample).ValueMember = ((DataGridViewComboBoxColumn)col).ValueMember;
                                ((DataGridViewComboBoxColumn)colSample).Items.AddRange(((DataGridViewComboBoxColumn)col).Items);
                            }
                            if (typeof(DataGridViewImageColumn).IsInstanceOfType(col) == true)
                                colSample.DefaultCellStyle = constImageStyle;

                            colSample.Visible = col.Visible;
                            colSample.ReadOnly = col.ReadOnly;
                            // Sample columns size to their cells, while heading columns use a
                            // fixed width.
                            colSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                            colSample.FillWeight = col.FillWeight;
                            colSample.Name = "colVariable" + (String.IsNullOrEmpty(df.Key) == true ? String.Empty : df.Key.Replace(" ", "_"));
                            colSample.Tag = df.Key;
                            colSample.Width = col.Width;
                            colSample.MinimumWidth = col.MinimumWidth;
                            colSample.SortMode = DataGridViewColumnSortMode.NotSortable;

                            // Add to the sample grids
                            kvp.Key.Columns.Insert(index, colSample);
                        }
                    }
                    // next index
                    index++;
                }

                // Shrink the headings if we haven't any block column headings
                if (iColCount < 3)
                {
                    for (int i = 0; i < dataGridViewGroupHeadings.Columns.Count; i++)
                        dataGridViewGroupHeadings.Columns[i].HeaderText = String.Empty;

                    // Move the Y location of the row header to remove it
                    dataGridViewSampleHeadings.Top = dataGridViewGroupHeadings.Top;
                    // Hide the column header
                    dataGridViewGroupHeadings.Visible = false;

                    // Increase the Grids sizes
                    int iDelH = panelSampleGrids.Top - dataGridViewSampleHeadings.Bottom;
                    // Moving the panel up by the gap and growing it by the same amount keeps its
                    // bottom edge fixed.
                    panelSampleGrids.Top -= iDelH;
                    panelSampleGrids.Height += iDelH;
                }
                else
                {
                    // Make sure it is visible
                    dataGridViewGroupHeadings.Visible = true;

                    // With the designer sizes, the field headings end at 90, so the panel moves
                    // down by 1 pixel and shrinks by 1.
                    dataGridViewSampleHeadings.Top = dataGridViewGroupHeadings.Bottom + 1;

                    // Increase the Grids sizes
                    int iDelH = panelSampleGrids.Top - dataGridViewSampleHeadings.Bottom;
                    panelSampleGrids.Top -= iDelH;
                    panelSampleGrids.Height += iDelH;
                }
            }
            catch (Exception exc)
            {
                // Errors are only traced; the handlers are still reattached in the finally block.
                TracerUtils.Tracer.Exception(exc);
            }
            finally
            {
                // Reattached only after every column exists, so width changes made during the
                // rebuild did not trigger a sync.
                dataGridViewGroupHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                dataGridViewSampleHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
            }



            // Size the columns to be even
            try
            {
                // Resize the row heads
                OnColumnWidthChanged(dataGridViewSampleHeadings, new DataGridViewColumnEventArgs(dataGridViewSampleHeadings.Columns[0]));
                this.Invalidate(this.ClientRectangle, true);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// The default heading background colour.
        /// </summary>
        private Color clrItemBackColour = Color.FromArgb(191, 172, 129);
        /// <summary>
        /// Background colour for column headers; the setter pushes it into the field heading grid
        /// and every sample grid.
        /// </summary>
        public Color ItemBackColour
        {
            get
            {
                return clrItemBackColour;
            }
            set
            {
                clrItemBackColour = value;
                dataGridViewSampleHeadings.ColumnHeadersDefaultCellStyle.BackColor = value;
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnHeadersDefaultCellStyle.BackColor = value;
            }
        }
        /// <summary>
        /// The default highlight colour.
        /// </summary>
        private Color clrItemHighlight = Color.FromArgb(171, 192, 109);
        /// <summary>
        /// Selection colour for every cell style of the field heading grid and of each sample grid;
        /// OnCellPainting darkens it to 85% for the selected column.
        /// </summary>
        public Color ItemHighlight
        {
            get
            {
                return clrItemHighlight;
            }
            set
            {
                clrItemHighlight = value;
                dataGridViewSampleHeadings.ColumnHeadersDefaultCellStyle.SelectionBackColor = value;
                dataGridViewSampleHeadings.AlternatingRowsDefaultCellStyle.SelectionBackColor = value;
                dataGridViewSampleHeadings.DefaultCellStyle.SelectionBackColor = value;
                dataGridViewSampleHeadings.RowHeadersDefaultCellStyle.SelectionBackColor = value;
                dataGridViewSampleHeadings.RowsDefaultCellStyle.SelectionBackColor = value;

                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    kvp.Key.ColumnHeadersDefaultCellStyle.SelectionBackColor = value;
                    kvp.Key.AlternatingRowsDefaultCellStyle.SelectionBackColor = value;
                    kvp.Key.DefaultCellStyle.SelectionBackColor = value;
                    kvp.Key.RowHeadersDefaultCellStyle.SelectionBackColor = value;
                    kvp.Key.RowsDefaultCellStyle.SelectionBackColor = value;
                }
            }
        }

        /// <summary>
        /// Set AllowGridDrop or not for each sample grid
        /// </summary>
        public bool AllowGridDrop
        {
            set
            {
                try
                {
                    // Setting AllowDrop throws when the thread is not single-threaded apartment;
                    // the exception is swallowed and the grids keep their previous setting.
                    dataGridViewSampleHeadings.AllowDrop = value;
                    foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        kvp.Key.AllowDrop = value;
                }
                catch (Exception)
                {
                    // Not allowed yet
                }
            }
        }

        /// <summary>
        /// ShowRowColToolstrip
        /// </summary>
        private bool m_bShowRowColToolstrip = true;
        public bool ShowRowColToolstrip
        {
            set
            {
                // The flag is stored as well, so a row/column toolstrip recreated by
                // CreateRowColToolstrip shows the same visibility.
                m_bShowRowColToolstrip = value;
                if (m_rowcolToolStrip != null)
                {
                    m_rowcolToolStrip.Visible = value;
                }
            }
            get
            {
                return m_bShowRowColToolstrip;
            }
        }

        /// <summary>
        /// Allow the user to drag out the selected cells to be dropped in a different container
        /// </summary>
        private bool m_bAllowDrag = true;
        /// <summary>
        /// Checked by OnGridCellMouseMove before any drag is started.
        /// </summary>
        public bool AllowGridDrag
        {
            get
            {
                return m_bAllowDrag;
            }

            set
            {
                m_bAllowDrag = value;
            }
        }

        /// <summary>
        /// The Width of the row heads
        /// </summary>
        private int m_iHeaderWidth = 600;
        /// <summary>
        /// OnColumnWidthChanged overwrites this with the total of the field widths minus one per
        /// column, so a value set by a caller does not last past the next width pass.
        /// </summary>
        public int HeaderWidth
        {
            get
            {
                return m_iHeaderWidth;
            }
            set
            {
                m_iHeaderWidth = value;
            }
        }

        /// <summary>
        /// Number of leading data columns that OnCellPainting, OnRowsAdded and OnCellValidated
        /// treat as primary.
        /// </summary>
        private int primaryColumns = 5;
        /// <summary>
        /// The getter adds one for the numbering column, so the default 5 becomes 6 with line
        /// numbers on, making columns 0 to 6 primary and columns 7 and later secondary.
        /// </summary>
        public int PrimaryColumnCount
        {
            private get
            {
                return primaryColumns + (m_bLineNumbers == true ? 1 : 0);
            }
            set
            {
                primaryColumns = value;
            }
        }

        /// <summary>
        /// The two type names are compared with the first format of any dropped or pasted data, and
        /// the contained-object name is also the clipboard format written by Copy.
        /// </summary>
        public ContainedObjectDisplay(String sObjContainerTypeName, String sObjContainerObjTypeName) : base()
        {
            try
            {
                // Re-applied on every construction because the style is static and shared.
                constImageStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                // Must run before the handlers are attached and before the toolstrip is created,
                // because both use the heading grids.
                InitializeComponent();
                m_sObjContainerTypeName = sObjContainerTypeName;
                m_sObjContainerObjTypeName = sObjContainerObjTypeName;

                dataGridViewSampleHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                dataGridViewGroupHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);


                // Creates the row/column toolstrip and positions it using the heading font.
                CreateRowColToolstrip();

                // Resize keeps the scroll bars and grid sizes in step with the control size.
                Resize += new EventHandler(OnSize);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Creates a sample grid for a new GridKey, copies every heading column into it, and places
        /// it in panelSampleGrids. The first grid with no BarControl goes in a plain Panel; once a
        /// second grid arrives, every grid is wrapped in a collapsible DropDownPanel titled with
        /// its caption.
        /// </summary>
        private DataGridView AddContainedObjectGrid(GridKey objKey)
        {
            if (panelSampleGrids.InvokeRequired == true)
            {
                // Marshals through a typed delegate so the created grid is returned from Invoke to
                // the calling thread.
                return (DataGridView)panelSampleGrids.Invoke(new AddContaintedObjectGridDelegate(this.AddContainedObjectGrid), objKey);
            }

            // Create and setup the headings
            // -----------------------------

            // Remaining columns
            DataGridViewCellStyle dataGridViewCellStyleN = new DataGridViewCellStyle();
            // Pale yellow background for the remaining columns, with the current highlight for
            // selection.
            dataGridViewCellStyleN.BackColor = Color.FromArgb(255, 255, 192);
            dataGridViewCellStyleN.SelectionBackColor = this.ItemHighlight;

            // Primary row header
            DataGridViewCellStyle dataGridViewCellStyleNR = new DataGridViewCellStyle();
            // Header style: the heading font, colours and highlight colour, with no text wrapping.
            dataGridViewCellStyleNR.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyleNR.BackColor = this.ItemBackColour;
            dataGridViewCellStyleNR.Font = this.FontHeading;
            dataGridViewCellStyleNR.ForeColor = this.ColourHeading;
            dataGridViewCellStyleNR.SelectionBackColor = this.ItemHighlight;
            dataGridViewCellStyleNR.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyleNR.WrapMode = DataGridViewTriState.False;


            // Columns
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.SelectionBackColor = this.ItemHighlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;

            // RowHeaders
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionBackColor = this.ItemHighlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;

            // Selected row
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            dataGridViewCellStyle3.SelectionBackColor = this.ItemHighlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;



            // Scroll bars are off because the control scrolls by moving whole containers with its
            // own scroll bars, and column headers are hidden because the shared heading grids show
            // them.
            DataGridView dataGridViewSamples = new DataGridView();

            dataGridViewSamples.AllowUserToDeleteRows = false;
            dataGridViewSamples.AllowUserToOrderColumns = false;
            dataGridViewSamples.AllowUserToResizeColumns = false;
            dataGridViewSamples.AllowUserToResizeRows = false;
            dataGridViewSamples.ScrollBars = ScrollBars.None;
            dataGridViewSamples.BorderStyle = BorderStyle.FixedSingle;
            dataGridViewSamples.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            dataGridViewSamples.ColumnHeadersVisible = false;

            dataGridViewSamples.ColumnHeadersDefaultCellStyle = dataGridViewCellStyleNR;
            dataGridViewSamples.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewSamples.DefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewSamples.EnableHeadersVisualStyles = false;
            dataGridViewSamples.Location = new Point(0, 0);
            dataGridViewSamples.Name = "dataGridView1";
            dataGridViewSamples.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            dataGridViewSamples.RowHeadersVisible = false;
            dataGridViewSamples.RowsDefaultCellStyle = dataGridViewCellStyle3;
            // Rows are 29 pixels high; OnSize works out each grid's height as row count times this
            // template height.
            dataGridViewSamples.RowTemplate.Height = 29;
            dataGridViewSamples.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewSamples.Size = new System.Drawing.Size(606, 259);
            dataGridViewSamples.TabIndex = 4;
            dataGridViewSamples.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDataGridViewSamplesKeyDown);
            dataGridViewSamples.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OnCellPainting);
            try
            {
                // Setting AllowDrop can throw on a thread that is not single-threaded apartment;
                // the grid then simply does not accept drops.
                dataGridViewSamples.AllowDrop = true;
            }
            catch (Exception)
            {
                // Not allowed
            }
            dataGridViewSamples.CellMouseMove += new DataGridViewCellMouseEventHandler(OnGridCellMouseMove);
            dataGridViewSamples.CellMouseDown += new DataGridViewCellMouseEventHandler(OnGridCellMouseDown);
            dataGridViewSamples.CellMouseUp += new DataGridViewCellMouseEventHandler(OnGridCellMouseUp);
            dataGridViewSamples.CellDoubleClick += new DataGridViewCellEventHandler(OnGridCellDoubleClick);
            dataGridViewSamples.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
            dataGridViewSamples.DragDrop += new DragEventHandler(OnGridCellDragDrop);
            dataGridViewSamples.DragOver += new DragEventHandler(OnGridCellDragOver);
            dataGridViewSamples.DragEnter += new DragEventHandler(OnGridCellDragEnter);
            dataGridViewSamples.RowsAdded += new DataGridViewRowsAddedEventHandler(OnRowsAdded);
            dataGridViewSamples.CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
            dataGridViewSamples.CurrentCellDirtyStateChanged += new EventHandler(OnCurrentCellDirtyStateChanged);
            dataGridViewSamples.DataError += new DataGridViewDataErrorEventHandler(OnGridDataError);

            dataGridViewSamples.CurrentCellChanged += new EventHandler(OnGridCurrentCellChanged);
            // A new grid takes on the current DisableSelection state.
            if (m_disableSelection == true)
                dataGridViewSamples.SelectionChanged += new EventHandler(this.OnGridSelectionChanged);
            else
                dataGridViewSamples.SelectionChanged -= new EventHandler(this.OnGridSelectionChanged);
            // The GridKey in Tag is how AddItem, OnColumnWidthChanged and the context menu
            // identify this grid.
            dataGridViewSamples.Tag = objKey;

            // Now create the headings
            int iW = 0;
            // Copies each heading column, including the numbering column, with its current width
            // so the new grid lines up immediately.
            for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
            {
                DataGridViewColumn col = dataGridViewSampleHeadings.Columns[i];

                DataGridViewColumn colSample = (DataGridViewColumn)Activator.CreateInstance(col.GetType());

                colSample.DefaultCellStyle.Alignment = col.DefaultCellStyle.Alignment;
                colSample.DefaultCellStyle.Format = col.DefaultCellStyle.Format;
                if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(col) == true)
                {
                    ((DataGridViewComboBoxColumn)colSample).DisplayMember = ((DataGridViewComboBoxColumn)col).DisplayMember;
                    ((DataGridViewComboBoxColumn)colSample).ValueMember = ((DataGridViewComboBoxColumn)col).ValueMember;
                    ((DataGridViewComboBoxColumn)colSample).Items.AddRange(((DataGridViewComboBoxColumn)col).Items);
                }
                if (typeof(DataGridViewImageColumn).IsInstanceOfType(col) == true)
                    colSample.DefaultCellStyle = constImageStyle;

                colSample.Visible = col.Visible;
                colSample.ReadOnly = col.ReadOnly;
                colSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                colSample.FillWeight = col.FillWeight;
                colSample.Name = col.Name;
                colSample.Tag = col.Tag;
                colSample.SortMode = DataGridViewColumnSortMode.NotSortable;
                // Minimum and current width are copied from the heading, which
                // OnColumnWidthChanged keeps equal.
                colSample.MinimumWidth = dataGridViewSampleHeadings.Columns[i].MinimumWidth;
                colSample.Width = dataGridViewSampleHeadings.Columns[i].Width;

                // Add to the sample grids
                dataGridViewSamples.Columns.Add(colSample);

                // Sums the widths of the first six columns to place the bar control; for example,
                // widths 40, 80, 80, 80, 80 and 80 with a bar 100 wide put the bar at x = 340.
                if (i < 6)
                    iW += colSample.Width;
            }
            dataGridViewSamples.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);

            // Create the panel, animate the panel
            if (m_sampleGrids.Count == 0 && objKey.BarControl == null)
            {
                Panel panelContainer = new Panel();
                panelContainer.Controls.Add(dataGridViewSamples);
                panelContainer.Location = new Point(0, 0);
                panelContainer.Tag = objKey;

                panelSampleGrids.Controls.Add(panelContainer);

                m_sampleGrids.Add(new KeyValuePair<DataGridView, Control>(dataGridViewSamples, panelContainer));

            }
            else
            {
                // Add second item, replace first with a DropDownPanel to animate
                if (m_sampleGrids.Count == 1 && typeof(DropDownPanel).IsInstanceOfType(m_sampleGrids[0].Value) == false)
                {
                    DropDownPanel ddp = new DropDownPanel();
                    ddp.Checked = true;
                    ddp.Style = DropDownPanelStyle.Bottom;
                    ddp.Location = new Point(0, 0);
                    ddp.Tag = m_sampleGrids[0].Value.Tag;
                    if (typeof(GridKey).IsInstanceOfType(ddp.Tag) == true)
                        ddp.Text = ((GridKey)ddp.Tag).Caption;
                    ddp.Panel.Controls.Add(m_sampleGrids[0].Key);
                    KeyValuePair<DataGridView, Control> kvpFirst = new KeyValuePair<DataGridView, Control>(m_sampleGrids[0].Key, ddp);
                    // Rebuilds the list with the new container so the pair stays (grid, container)
                    // for the layout code.
                    m_sampleGrids.Clear();
                    m_sampleGrids.Add(kvpFirst);

                    // Collapsing or expanding a panel changes its height, so OnSize restacks the
                    // grids.
                    ddp.CheckedChanged += new EventHandler(OnSize);

                    // Clearing panelSampleGrids takes out the old plain Panel before the
                    // DropDownPanel is added.
                    panelSampleGrids.Controls.Clear();
                    panelSampleGrids.Controls.Add(ddp);

                }

                // Create the DropDownPanel
                DropDownPanel ddpn = new DropDownPanel();
                ddpn.Checked = true;
                ddpn.Style = DropDownPanelStyle.Bottom;
                ddpn.Location = new Point(0, 0);
                ddpn.Tag = objKey;
                ddpn.Text = objKey.Caption;
                if (objKey.BarControl != null)
                {
                    // Right-aligns the bar control with the end of the first six columns inside
                    // the title bar.
                    objKey.BarControl.Left = iW - objKey.BarControl.Width;
                    ddpn.TitleBarAdditionalFields = new object[] { objKey.BarControl };
                }

                ddpn.Panel.Controls.Add(dataGridViewSamples);

                ddpn.CheckedChanged += new EventHandler(OnSize);

                panelSampleGrids.Controls.Add(ddpn);
                KeyValuePair<DataGridView, Control> kvp = new KeyValuePair<DataGridView, Control>(dataGridViewSamples, ddpn);
                m_sampleGrids.Add(kvp);
            }
            // The new grid adds height, so the scroll bars and stacking are recomputed.
            OnSize(null, null);

            return dataGridViewSamples;
        }

        /// <summary>
        /// Vertical scrolling is done by OnSize, which stacks the containers starting at minus the
        /// scroll value.
        /// </summary>
        private void OnVScroll(object sender, ScrollEventArgs e)
        {
            // Writes a trace entry whenever the bar is brought back to the top from a lower
            // position.
            if (vscrollSampleGrid.Value == 0 && e.OldValue > 0)
            {
                TracerUtils.Tracer.Info("VS0");
            }
            OnSize(sender, null);
        }

        /// <summary>
        /// Keeps the current cell horizontally inside the visible area by moving the horizontal
        /// scroll bar, and records the current column for highlighting.
        /// </summary>
        private void OnGridCurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Check to see if current cell is visible
                for (int i = 0; i < m_sampleGrids.Count; i++)
                {
                    if (m_sampleGrids[i].Key == sender)
                    {
                        DataGridView dg = m_sampleGrids[i].Key;
                        if (dg.CurrentCell == null)
                            break;

                        // Records the column so OnCellPainting can highlight it.
                        m_iSelectedColumn = dg.CurrentCell.ColumnIndex;

                        // Find the current cell's relative position on the container
                        Rectangle rcell = dg.GetCellDisplayRectangle(dg.CurrentCell.ColumnIndex, dg.CurrentCell.RowIndex, false);
                        // The cell rectangle is grown by 1 pixel on each side to take in the grid
                        // lines, then moved into control coordinates through the container and
                        // panel offsets.
                        rcell.X--;
                        rcell.Y--;
                        rcell.Width += 2;
                        rcell.Height += 2;
                        rcell.X += m_sampleGrids[i].Value.Left + panelSampleGrids.Left;
                        rcell.Y += m_sampleGrids[i].Value.Top + panelSampleGrids.Top;

                        // Find this container's relative position on the viewport
                        Rectangle rViewport = new Rectangle(0, panelSampleGrids.Top,
                            this.ClientRectangle.Width - (vscrollSampleGrid.Visible == true ? vscrollSampleGrid.Width : 0),
                            this.ClientRectangle.Height - panelSampleGrids.Top - (hscrollSampleGrid.Visible == true ? hscrollSampleGrid.Height : 0));


                        // If it is visible then there is nothing to do
                        if (rViewport.Contains(rcell) == true)
                            break;

                        // Realign horizontally
                        if (rcell.X < rViewport.Left)
                        {
                            int X = rcell.X - m_sampleGrids[i].Value.Left - panelSampleGrids.Left;
                            // Clamped to the bar's range, because assigning a Value outside
                            // Minimum to Maximum throws.
                            hscrollSampleGrid.Value = X < hscrollSampleGrid.Minimum ? hscrollSampleGrid.Minimum :
                                X > hscrollSampleGrid.Maximum ? hscrollSampleGrid.Maximum : X;
                        }
                        else if (rcell.Right > rViewport.Right)
                        {
                            // Scrolls just far enough that the cell's right edge meets the
                            // viewport's right edge.
                            int X = rcell.Right - m_sampleGrids[i].Value.Left - panelSampleGrids.Left - rViewport.Width;
                            hscrollSampleGrid.Value = X < hscrollSampleGrid.Minimum ? hscrollSampleGrid.Minimum :
                                X > hscrollSampleGrid.Maximum ? hscrollSampleGrid.Maximum : X;
                        }

                        // Calls the scroll handler with EndScroll so the headings and containers
                        // move to the new value.
                        this.OnHScroll(hscrollSampleGrid, new ScrollEventArgs(ScrollEventType.EndScroll, hscrollSampleGrid.Value));

                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// The type of the previous scroll event; snapping to a column edge happens only on the
        /// EndScroll that follows a page click.
        /// </summary>
        ScrollEventType m_prevHScroll = ScrollEventType.EndScroll;
        /// <summary>
        /// Scrolls the headings and all grid containers horizontally together, after first snapping
        /// a page scroll to a column boundary.
        /// </summary>
        private void OnHScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Make sure it scrolls to an edge between columns right
                if (e.Type == ScrollEventType.EndScroll && m_prevHScroll == ScrollEventType.LargeIncrement)
                {
                    // Right
                    int X = 0;
                    // Each column counts as its width plus 1 pixel of grid line. For example,
                    // widths 50, 80 and 60 give edges at 51, 132 and 193, so a page right that
                    // reached 100 snaps to 132, capped at Maximum.
                    for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
                    {
                        X += dataGridViewSampleHeadings.Columns[i].Width + 1;
                        if (X > hscrollSampleGrid.Value)
                        {
                            if (X > hscrollSampleGrid.Maximum)
                                X = hscrollSampleGrid.Maximum;
                            hscrollSampleGrid.Value = X;
                            e.NewValue = X;
                            break;
                        }
                    }
                }
                else if (e.Type == ScrollEventType.EndScroll && m_prevHScroll == ScrollEventType.LargeDecrement)
                {
                    // Left
                    int X = 0;
                    // A page left snaps back to the start of the column under the current value;
                    // with the same widths, a value of 100 snaps to 51.
                    for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
                    {
                        if (X + dataGridViewSampleHeadings.Columns[i].Width + 1 > hscrollSampleGrid.Value)
                        {
                            hscrollSampleGrid.Value = X;
                            e.NewValue = X;
                            break;
                        }
                        X += dataGridViewSampleHeadings.Columns[i].Width + 1;
                    }
                }

                // Remembered so the EndScroll that ends a page scroll knows which way to snap.
                m_prevHScroll = e.Type;

                // Move the headings to the left
                int iLeft = -hscrollSampleGrid.Value;
                dataGridViewGroupHeadings.Left = iLeft;
                dataGridViewSampleHeadings.Left = iLeft;

                // Move the containers
                for (int i = 0; i < m_sampleGrids.Count; i++)
                    m_sampleGrids[i].Value.Left = iLeft;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Lays out the toolstrips, decides which scroll bars are needed, sizes the headings and
        /// every grid, and stacks the containers vertically from the scroll offset; most changes to
        /// rows, columns or panels end with a call here.
        /// </summary>
        private void OnSize(object sender, EventArgs e)
        {
            // Marshals onto the scroll bar's thread, because every step below moves controls.
            if (hscrollSampleGrid.InvokeRequired == true)
            {
                hscrollSampleGrid.Invoke((Action)delegate { OnSize(sender, e); });

                return;
            }

            try
            {
                Graphics g = this.CreateGraphics();
                SizeF sz = g.MeasureString("XX", FontHeading);
                g.Dispose();

                // With no Project the row/column toolstrip only takes the text height and the host
                // strip lines up with it; with a Project both strips are right-aligned one text
                // line down.
                if (String.IsNullOrEmpty(Project) == true)
                {
                    if (m_rowcolToolStrip != null)
                        m_rowcolToolStrip.Height = (int)sz.Height + 2;

                    if (m_toolStrip != null)
                        m_toolStrip.Top = m_rowcolToolStrip.Top;
                }
                else
                {
                    if (m_rowcolToolStrip != null)
                    {
                        m_rowcolToolStrip.Location = new Point(Width - m_rowcolToolStrip.Width, (int)sz.Height + 2);
                    }

                    if (m_toolStrip != null)
                    {
                        m_toolStrip.Location = new Point(m_rowcolToolStrip.Left - m_toolStrip.Width, (int)sz.Height);
                    }
                }

                // The least width the grids may have: the sum of the visible headings' minimum
                // widths, which OnColumnWidthChanged sets equal to their widths.
                int iMinWidth = 0;
                for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
                {
                    if (dataGridViewSampleHeadings.Columns[i].Visible == true)
                        iMinWidth += dataGridViewSampleHeadings.Columns[i].MinimumWidth;
                }
                int iW = 0;

                List<int> lisTableHeights = new List<int>();
                int iCurrH = panelSampleGrids.Height;
                int iCurrW = panelSampleGrids.Width;

                // Showing one scroll bar takes space that may make the other one needed, so the
                // check is run twice to let the two decisions settle.
                bool bV = false;
                bool bH = false;
                for (int iSafe = 0; iSafe < 2; iSafe++)
                {
                    lisTableHeights.Clear();
                    // The content is at least as wide as the visible panel, so narrow content
                    // still fills it.
                    iW = iCurrW > iMinWidth ? iCurrW : iMinWidth;
                    int iH = 0;
                    for (int i = 0; i < m_sampleGrids.Count; i++)
                    {
                        // Each grid's height is its rows times the 29-pixel template height plus
                        // 3. A DropDownPanel adds a 30-pixel title bar and counts no rows when
                        // collapsed, and every container overlaps the previous one by 1 pixel. For
                        // example, grids of 3 rows and of 5 collapsed rows give 119 + 29 = 148.
                        int h = m_sampleGrids[i].Key.Rows.Count * m_sampleGrids[i].Key.RowTemplate.Height + 3;
                        if (typeof(DropDownPanel).IsInstanceOfType(m_sampleGrids[i].Value) == false)
                            lisTableHeights.Add(h);
                        else
                        {
                            if (((DropDownPanel)m_sampleGrids[i].Value).Checked == false)
                                h = 0;
                            lisTableHeights.Add(h);
                            h += 30;
                        }
                        iH += (h) - 1;
                    }

                    if (iW > iCurrW)
                    {
                        hscrollSampleGrid.Visible = true;
                        hscrollSampleGrid.Left = 0;
                        hscrollSampleGrid.Top = ClientRectangle.Bottom - hscrollSampleGrid.Height;
                        // The range covers the hidden width plus 10 pixels of slack.
                        hscrollSampleGrid.Maximum = iW - iCurrW + 10;
                        hscrollSampleGrid.Width = iCurrW;
                        // bH makes sure the bar's height is taken off only once across the two
                        // passes.
                        if (bH == false)
                            iCurrH -= hscrollSampleGrid.Height;
                        bH = true;
                    }
                    else
                    {
                        bH = false;
                        hscrollSampleGrid.Visible = false;
                        hscrollSampleGrid.Value = 0;
                        // Without a horizontal bar the full panel height is available again.
                        iCurrH = panelSampleGrids.Height;
                    }

                    if (iH > iCurrH)
                    {
                        vscrollSampleGrid.Visible = true;
                        vscrollSampleGrid.Top = panelSampleGrids.Top;
                        vscrollSampleGrid.Left = this.ClientRectangle.Width - vscrollSampleGrid.Width;
                        // The same overflow-plus-10 rule applies vertically.
                        vscrollSampleGrid.Maximum = iH - iCurrH + 10;
                        vscrollSampleGrid.Height = iCurrH;
                        // bV takes the bar's width off only once across the two passes.
                        if (bV == false)
                            iCurrW -= vscrollSampleGrid.Width;
                        bV = true;
                    }
                    else
                    {
                        bV = false;
                        vscrollSampleGrid.Visible = false;
                        vscrollSampleGrid.Value = 0;
                        iCurrW = panelSampleGrids.Width;
                    }
                }

                // When both bars show, a small panel covers the corner between them, from the
                // group headings down to the bottom of the grid panel.
                if (bH == true && bV == true)
                {
                    panelIntersection.Location = new Point(hscrollSampleGrid.Right, dataGridViewGroupHeadings.Top);
                    panelIntersection.Height = panelSampleGrids.Bottom - dataGridViewGroupHeadings.Top;
                    panelIntersection.Visible = true;
                }
                else
                    panelIntersection.Visible = false;

                // If the content was scrolled further than the new range allows, the headings and
                // containers are moved back to minus the reset value, which is 0 when the bar has
                // just been hidden.
                if (bH == false || dataGridViewSampleHeadings.Left < -hscrollSampleGrid.Value)
                {
                    int iLeft = 0;
                    if (dataGridViewSampleHeadings.Left < -hscrollSampleGrid.Value)
                    {
                        iLeft = -hscrollSampleGrid.Value;
                        dataGridViewGroupHeadings.Left = iLeft;
                        dataGridViewSampleHeadings.Left = iLeft;
                        for (int i = 0; i < m_sampleGrids.Count; i++)
                            m_sampleGrids[i].Value.Left = iLeft;
                    }
                }

                // Both heading grids take the content width so they line up with the grids below.
                dataGridViewSampleHeadings.Width = dataGridViewGroupHeadings.Width = iW;

                // Containers are stacked from minus the vertical scroll value, each one 1 pixel
                // over the one before.
                int iCurrY = -vscrollSampleGrid.Value;
                for (int i = 0; i < m_sampleGrids.Count; i++)
                {
                    m_sampleGrids[i].Value.Top = iCurrY;
                    // The grid itself takes its row height, while a DropDownPanel is 30 pixels for
                    // its title or the grid height plus 30.
                    m_sampleGrids[i].Key.Size = new Size(iW, lisTableHeights[i]);
                    if (typeof(DropDownPanel).IsInstanceOfType(m_sampleGrids[i].Value) == false)
                        m_sampleGrids[i].Value.Size = m_sampleGrids[i].Key.Size;
                    else
                    {
                        if (((DropDownPanel)m_sampleGrids[i].Value).Checked == false)
                            m_sampleGrids[i].Value.Size = new Size(iW, 30);
                        else
                            m_sampleGrids[i].Value.Size = new Size(iW, m_sampleGrids[i].Key.Height + 30);
                    }
                    iCurrY += m_sampleGrids[i].Value.Height - 1;
                }


                // Redraw the headers
                // -------------
                this.Invalidate(new Rectangle(0, 0, this.Width, dataGridViewGroupHeadings.Top));
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Commits any cell being edited in any grid; errors are ignored. The undo and add-row
        /// actions call it first so the host sees the committed value.
        /// </summary>
        public void EndCurrentEdit()
        {
            try
            {
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    if (kvp.Key.CurrentCell != null && kvp.Key.CurrentCell.IsInEditMode == true)
                    {
                        // The commit comes first so the edited value is written to the cell before
                        // EndEdit closes the editor.
                        kvp.Key.CommitEdit(DataGridViewDataErrorContexts.CurrentCellChange);
                        // Needed to refresh the calc'd columns
                        kvp.Key.EndEdit();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the numbering column: it is appended to both heading grids, which SetColumns has
        /// just cleared so it lands at index 0, and inserted at index 0 of each sample grid that
        /// lacks it.
        /// </summary>
        public void AddRowHeaders()
        {
            // Marshals to the UI thread and returns, so the work below never runs twice.
            if (dataGridViewSampleHeadings.InvokeRequired == true)
            {
                dataGridViewSampleHeadings.Invoke((Action)delegate { AddRowHeaders(); });

                return;
            }

            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            col.FillWeight = 5;
            col.Name = "colHeaderRowHeader";
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.HeaderText = "";
            // The group tag "LineNumbers" equals the block part of the field tag
            // "LineNumbers::LineNumbers", so OnColumnWidthChanged treats the pair as one block.
            col.Tag = "LineNumbers";
            // Add the type 1 heading
            dataGridViewGroupHeadings.Columns.Add(col);

            col = new DataGridViewTextBoxColumn();
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            col.FillWeight = 5;
            col.Name = "colHeaderRowHeader";
            col.ReadOnly = true;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.HeaderText = "";
            col.Tag = "LineNumbers::LineNumbers";

            dataGridViewSampleHeadings.Columns.Add(col);

            // Add the Sample Grids column
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                // Skips grids whose first column already carries the numbering tag, so calling
                // this twice adds no second column to them.
                if (kvp.Key.Columns.Count == 0 || kvp.Key.Columns[0].Tag.ToString() != "LineNumbers::LineNumbers")
                {
                    DataGridViewTextBoxColumn colSample = new DataGridViewTextBoxColumn();

                    colSample.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    colSample.DefaultCellStyle.Format = "#,###,###,##0";
                    colSample.Name = "colRowHeader";
                    colSample.ReadOnly = true;
                    colSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    colSample.FillWeight = 5;
                    colSample.HeaderText = "";
                    colSample.SortMode = DataGridViewColumnSortMode.NotSortable;
                    colSample.Tag = "LineNumbers::LineNumbers";

                    kvp.Key.Columns.Insert(0, colSample);

                }

            }
        }

        #region Custom Events
        /// <summary>
        /// Raises ContainedObjectChanged on the UI thread. Off the UI thread it starts a named
        /// worker thread that marshals back, so the caller does not wait for the handlers.
        /// </summary>
        private void SendContainedObjectChanged(ContainedObjectEventArgs _eventArgs)
        {
            if (this.InvokeRequired == true)
            {
                // Not on the UI thread, so hand over to a worker that invokes safely
                Preferences.AllocateThread(new ParameterizedThreadStart(this.ExecuteContainedObjectChanged), "Send Contained Object Changed").Start(new object[] { this, _eventArgs });
            }
            else
            {
                if (ContainedObjectChanged != null)
                    ContainedObjectChanged(this, _eventArgs);
            }
        }

        /// <summary>
        /// Runs on the worker thread; it marshals itself onto the UI thread and then raises the
        /// event with the sender and args it was given.
        /// </summary>
        private void ExecuteContainedObjectChanged(object args)
        {
            try
            {
                if (this.InvokeRequired == true)
                    this.Invoke(new ParameterizedThreadStart(this.ExecuteContainedObjectChanged), new object[] { args });
                else
                {
                    // The argument array holds the sender first and the event args second, as
                    // packed by SendContainedObjectChanged.
                    object[] argsA = (object[])args;
                    ContainedObjectChanged(argsA[0], (ContainedObjectEventArgs)argsA[1]);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc, true, false);
            }
        }

        #endregion Custom Events

        #region Grid events
        /// <summary>
        /// Typed delegate used by AddContainedObjectGrid to marshal itself and return the grid.
        /// </summary>
        private delegate DataGridView AddContaintedObjectGridDelegate(GridKey _gridKey);

        /// <summary>
        /// Recomputes every width so the two heading rows and all grids agree. Each field gets the
        /// larger of its header text width plus 24 and the widest matching grid column; each block
        /// then spans its fields, and a block title wider than its fields has the difference shared
        /// out among them. The arguments are not used, and callers pass null.
        /// </summary>
        public void OnColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            try
            {
                // Detached so the widths set below do not re-enter this handler; the finally block
                // reattaches them.
                dataGridViewSampleHeadings.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                dataGridViewGroupHeadings.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);

                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnWidthChanged -= new DataGridViewColumnEventHandler(OnColumnWidthChanged);

                // Query the column / block widths
                Dictionary<string, int> blockNewWidth = new Dictionary<string, int>();
                Dictionary<string, int> blockMinWidth = new Dictionary<string, int>();
                Dictionary<string, int> blockWidth = new Dictionary<string, int>();
                Dictionary<int, int> colWidth = new Dictionary<int, int>();

                int width = 0;
                using (Graphics g = this.CreateGraphics())
                {
                    for (int iCol = 0; iCol < dataGridViewGroupHeadings.Columns.Count; iCol++)
                    {
                        // Uses the header cell's own font, else its inherited font, else the grid
                        // font.
                        Font f = dataGridViewGroupHeadings.Columns[iCol].HeaderCell.Style.Font == null ?
                            dataGridViewGroupHeadings.Columns[iCol].HeaderCell.InheritedStyle.Font == null ?
                            dataGridViewGroupHeadings.Font : dataGridViewGroupHeadings.Columns[iCol].HeaderCell.InheritedStyle.Font :
                            dataGridViewGroupHeadings.Columns[iCol].HeaderCell.Style.Font;

                        SizeF size = g.MeasureString(dataGridViewGroupHeadings.Columns[iCol].HeaderText, f);
                        // A block is keyed by its group column Tag, and only the first group
                        // column with a given Tag is recorded.
                        if (blockWidth.ContainsKey(dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()) == false)
                        {
                            // A block must be at least as wide as its title text plus 24 pixels.
                            blockMinWidth.Add(dataGridViewGroupHeadings.Columns[iCol].Tag.ToString(), (int)Math.Ceiling(size.Width) + 24);
                            blockWidth.Add(dataGridViewGroupHeadings.Columns[iCol].Tag.ToString(), 0);
                            blockNewWidth.Add(dataGridViewGroupHeadings.Columns[iCol].Tag.ToString(), 0);
                        }
                    }

                    for (int iCol = 0; iCol < dataGridViewSampleHeadings.Columns.Count; iCol++)
                    {
                        if (dataGridViewSampleHeadings.Columns[iCol].Visible == true && dataGridViewSampleHeadings.Columns[iCol].Tag != null)
                        {
                            string tag = dataGridViewSampleHeadings.Columns[iCol].Tag.ToString();
                            // The block part is the text before "::", or empty when there is none;
                            // this matches the group column built for that field in SetColumns.
                            tag = tag.IndexOf("::") >= 0 ? tag.Substring(0, tag.IndexOf("::")) : String.Empty;
                            if (blockWidth.ContainsKey(tag) == true)
                            {
                                Font f = dataGridViewSampleHeadings.Columns[iCol].HeaderCell.Style.Font == null ?
                                    dataGridViewSampleHeadings.Columns[iCol].HeaderCell.InheritedStyle.Font == null ?
                                    dataGridViewSampleHeadings.Font : dataGridViewSampleHeadings.Columns[iCol].HeaderCell.InheritedStyle.Font :
                                    dataGridViewSampleHeadings.Columns[iCol].HeaderCell.Style.Font;

                                SizeF size = g.MeasureString(dataGridViewSampleHeadings.Columns[iCol].HeaderText, f);
                                int colSz = (int)Math.Ceiling(size.Width) + 24;

                                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                                {
                                    // Only grids with exactly the heading's column count are
                                    // consulted, since index iCol must mean the same field in
                                    // both.
                                    if (kvp.Key.Columns.Count == dataGridViewSampleHeadings.Columns.Count && kvp.Key.Columns[iCol].Width > colSz)
                                        colSz = kvp.Key.Columns[iCol].Width;
                                }
                                colWidth.Add(iCol, colSz);
                                blockWidth[tag] += colSz;
                                // blockNewWidth ends up counting the visible fields in each block.
                                blockNewWidth[tag]++;
                            }
                        }
                    }
                }

                for (int iCol = 0; iCol < dataGridViewGroupHeadings.Columns.Count; iCol++)
                {
                    if (dataGridViewGroupHeadings.Columns[iCol].Tag != null)
                    {
                        int newWidth = 0;
                        int extraWidth = 0;
                        // When the fields together are wider than the title, the group column
                        // takes their total; otherwise it takes the title width and the shortfall
                        // is spread over the fields.
                        if (blockWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()] > blockMinWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()])
                            dataGridViewGroupHeadings.Columns[iCol].Width = blockWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()];
                        else
                        {
                            dataGridViewGroupHeadings.Columns[iCol].Width = blockMinWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()];
                            if (blockNewWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()] > 0)
                            {
                                // The shortfall is split evenly and the remainder goes to the
                                // first field. For example, a 201-pixel title over fields of 50
                                // and 60 leaves 91 short, so each gets 45 more and the first gets
                                // 1 extra, giving 96 and 105.
                                newWidth = (blockMinWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()] -
                                    blockWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()]) /
                                    blockNewWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()];
                                extraWidth = blockMinWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()] -
                                    blockWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()] -
                                    (newWidth * blockNewWidth[dataGridViewGroupHeadings.Columns[iCol].Tag.ToString()]);
                            }
                        }

                        // now iterate the block
                        bool first = true;
                        for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
                        {
                            if (dataGridViewSampleHeadings.Columns[i].Visible == true)
                            {
                                string tag = dataGridViewSampleHeadings.Columns[i].Tag.ToString();
                                tag = tag.IndexOf("::") >= 0 ? tag.Substring(0, tag.IndexOf("::")) : String.Empty;
                                if (tag == dataGridViewGroupHeadings.Columns[iCol].Tag.ToString())
                                {
                                    // Setting MinimumWidth to the same value stops OnSize
                                    // squeezing the column, because OnSize adds these minimums up.
                                    int colW = colWidth[i] + newWidth;
                                    if (first == true)
                                    {
                                        colW += extraWidth;
                                        first = false;
                                    }
                                    dataGridViewSampleHeadings.Columns[i].MinimumWidth = colW;
                                    dataGridViewSampleHeadings.Columns[i].Width = colW;
                                    width += colW;
                                }
                            }
                        }
                    }
                }

                // Change the width of each sample column
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    // Only grids whose column count matches the heading are resized, because the
                    // copy is done by index.
                    if (kvp.Key.Columns.Count == dataGridViewSampleHeadings.Columns.Count)
                    {
                        int minWidth = 0;
                        for (int iCol = 0; iCol < dataGridViewSampleHeadings.Columns.Count; iCol++)
                        {
                            kvp.Key.Columns[iCol].MinimumWidth = dataGridViewSampleHeadings.Columns[iCol].MinimumWidth;
                            kvp.Key.Columns[iCol].Width = dataGridViewSampleHeadings.Columns[iCol].Width;

                            // Sums the first six columns to place the bar control, the same rule
                            // AddContainedObjectGrid uses.
                            if (iCol < 6)
                                minWidth += kvp.Key.Columns[iCol].Width;
                        }

                        // The header width is the total of the field widths minus one per column;
                        // if either heading grid differs from it, a full layout is run.
                        m_iHeaderWidth = width - dataGridViewSampleHeadings.Columns.Count;
                        if (m_iHeaderWidth != dataGridViewSampleHeadings.Width || m_iHeaderWidth != dataGridViewGroupHeadings.Width)
                            OnSize(this, null);

                        // Each sample grid's Tag is a GridKey set by AddContainedObjectGrid.
                        if (((GridKey)kvp.Key.Tag).BarControl != null)
                            ((GridKey)kvp.Key.Tag).BarControl.Left = minWidth - ((GridKey)kvp.Key.Tag).BarControl.Width;

                    }
                }

            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
            finally
            {
                // Always reattached, so a failure above cannot leave the grids without width
                // syncing.
                dataGridViewSampleHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                dataGridViewGroupHeadings.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    kvp.Key.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);
            }
        }

        /// <summary>
        /// Custom painting for sample cells: blank cells are drawn as empty boxes and the selected
        /// column is shown with a darker highlight.
        /// </summary>
        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                DataGridView dataGridViewSamples = (DataGridView)sender;

                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    // A null Tag means UpdateCell had no value for the cell, and a Value equal to
                    // the shared blank bitmap counts the same.
                    if (dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag == null ||
                        dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == constBlankBitmap)
                    {
                        // Secondary blank cells get a filled box with a gray border and a light
                        // gray line through the middle, except in the new row.
                        if (e.ColumnIndex > this.PrimaryColumnCount && e.ColumnIndex < dataGridViewSamples.Columns.Count)
                        {
                            // Uses the selection colour darkened to 85% when the cell is writable,
                            // in the selected column and selected, for example (171,192,109)
                            // becomes (145,163,92); otherwise the plain selection or back colour.
                            Brush brushBack = new SolidBrush(((((e.State & DataGridViewElementStates.ReadOnly) != DataGridViewElementStates.ReadOnly)) &&
                                                               (e.ColumnIndex == m_iSelectedColumn) &&
                                                               ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)) ?
                                   Color.FromArgb((int)(.85 * e.CellStyle.SelectionBackColor.R), (int)(.85 * e.CellStyle.SelectionBackColor.G), (int)(.85 * e.CellStyle.SelectionBackColor.B)) :
                                   ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected) ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor);
                            e.Graphics.FillRectangle(brushBack, e.CellBounds);

                            e.Graphics.DrawRectangle(Pens.DarkGray, new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y - 1, e.CellBounds.Width, e.CellBounds.Height));
                            // The last row is the new row when adding is allowed, and it gets no
                            // line.
                            if (e.RowIndex < dataGridViewSamples.Rows.Count - (dataGridViewSamples.AllowUserToAddRows == true ? 1 : 0))
                                e.Graphics.DrawLine(Pens.LightGray, new Point(e.CellBounds.X + 5, e.CellBounds.Y + e.CellBounds.Height / 2),
                                    new Point(e.CellBounds.Right - 5, e.CellBounds.Y + e.CellBounds.Height / 2));

                            brushBack.Dispose();

                            // Handled stops the grid drawing its own content over the box.
                            e.Handled = true;
                        }
                        else if (e.RowIndex < dataGridViewSamples.Rows.Count - (dataGridViewSamples.AllowUserToAddRows == true ? 1 : 0))
                        {
                            try
                            {
                                e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);

                                e.Handled = true;
                            }
                            catch (Exception)
                            {
                                // Not allowed
                            }
                        }
                    }
                    else
                    {
                        // An image column in the new row shows only its background, so no
                        // placeholder image appears.
                        if (typeof(DataGridViewImageColumn).IsInstanceOfType(dataGridViewSamples.Columns[e.ColumnIndex]) == true &&
                            e.RowIndex == dataGridViewSamples.Rows.Count - 1 && dataGridViewSamples.AllowUserToAddRows == true)
                        {
                            e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
                            e.Handled = true;
                        }
                        else if (m_bReadonly == false &&
                                 e.ColumnIndex == m_iSelectedColumn && (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                        {
                            Brush brushBack = new SolidBrush(Color.FromArgb((int)(.85 * e.CellStyle.SelectionBackColor.R), (int)(.85 * e.CellStyle.SelectionBackColor.G),
                                (int)(0.85 * e.CellStyle.SelectionBackColor.B)));
                            e.Graphics.FillRectangle(brushBack, e.CellBounds);

                            e.Graphics.DrawRectangle(Pens.DarkGray, new Rectangle(e.CellBounds.X - 1, e.CellBounds.Y - 1, e.CellBounds.Width, e.CellBounds.Height));

                            Color cSel = e.CellStyle.SelectionForeColor;
                            // SelectionForeColor is set to white only for this paint and then put
                            // back, because the cell style object is shared.
                            e.CellStyle.SelectionForeColor = Color.White;
                            e.PaintContent(e.CellBounds);
                            e.CellStyle.SelectionForeColor = cSel;

                            brushBack.Dispose();

                            e.Handled = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Check boxes and drop-downs are committed at once, so CellValueChanged and validation run
        /// on the click rather than when the cell is left.
        /// </summary>
        private void OnCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            try
            {
                DataGridView dataGridViewSamples = (DataGridView)sender;

                if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(dataGridViewSamples.Columns[dataGridViewSamples.CurrentCell.ColumnIndex]) == true ||
                    typeof(DataGridViewCheckBoxColumn).IsInstanceOfType(dataGridViewSamples.Columns[dataGridViewSamples.CurrentCell.ColumnIndex]) == true)
                    dataGridViewSamples.EndEdit();
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Every value change, typed or written in code while the handler is attached, goes through
        /// the same validation.
        /// </summary>
        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                OnCellValidated(sender, new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex));
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Handling the event stops the grid showing its default error dialog, for example when a
        /// combo value is not among its items.
        /// </summary>
        private void OnGridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            try
            {
                e.Cancel = true;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Delete and Backspace reuse the context-menu delete path: a temporary MenuItem carries
        /// the grid and the current cell, as the menu handlers expect.
        /// </summary>
        private void OnDataGridViewSamplesKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                {
                    if (typeof(DataGridView).IsInstanceOfType(sender) == true &&
                        ((DataGridView)sender).CurrentCell != null)
                    {
                        MenuItem mi = new MenuItem();
                        mi.Tag = new KeyValuePair<DataGridView, Point>((DataGridView)sender,
                            new Point(((DataGridView)sender).CurrentCell.ColumnIndex, ((DataGridView)sender).CurrentCell.RowIndex));
                        OnGridCellRMBMenuDelete(mi, null);
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Checks an edited value against its field, then either restores the last good value from
        /// the cell Tag or stores the new value and reports the whole row through
        /// ContainedObjectChanged.
        /// </summary>
        private void OnCellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                bool bCancelOut = false;

                // Don't bother with the line number column or non-numeric columns
                int iField = e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0);
                if (iField >= 0 && (m_Columns[iField].TypeCode & DisplayFieldType.Numeric) != 0)
                {
                    double val;

                    if (((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
                    {
                        string sVal = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                        // Text that is not a number is rejected and the last good value, held in
                        // the cell's Tag, is put back.
                        if (double.TryParse(sVal, out val) == false)
                        {
                            bCancelOut = true;

                            Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaption, MsgIds.ValidationMessageNumeric,
                                     MessageBoxIcon.Warning, new object[] { sVal });

                            // Restore the value, but don't fire handler
                            ((DataGridView)sender).CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
                            ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                            ((DataGridView)sender).CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
                        }
                        else
                        {
                            // An Integer field also rejects text that parses as a double but not
                            // as an int, such as 2.5.
                            if ((m_Columns[iField].TypeCode & DisplayFieldType.Integer) == DisplayFieldType.Integer)
                            {
                                int iTemp;
                                if (int.TryParse(sVal, out iTemp) == false)
                                {
                                    bCancelOut = true;

                                    Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaption, MsgIds.ValidationMessageInteger,
                                             MessageBoxIcon.Warning, new object[] { sVal });

                                    // Restore the value, but don't fire handler
                                    ((DataGridView)sender).CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
                                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                                    ((DataGridView)sender).CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
                                }
                            }
                        }

                        // Range checks run only when the text parsed and the field asks for them.
                        if (bCancelOut == false && m_Columns[iField].ValidateMinMaxValues)
                        {
                            double min = m_Columns[iField].Min;
                            double max = m_Columns[iField].Max;

                            // A validator may compute limits from the other values in the same
                            // row.
                            if (m_Columns[iField].Validator != null)
                            {
                                KeyValuePair<double, double> minMax = new KeyValuePair<double, double>(0, 0);
                                try
                                {
                                    Dictionary<string, string> oneSampleAllFormats = new Dictionary<string, string>();
                                    // Builds a map from the part of each field Key after its last
                                    // "::" to that row's cell text, skipping empty parts and null
                                    // cells.
                                    for (int iCol = 0; iCol < m_Columns.Count; iCol++)
                                    {
                                        int iCurrCol = iCol;
                                        if (LineNumbers)
                                            iCurrCol = iCol + 1;

                                        int indOfFirst;
                                        if (0 <= (indOfFirst = m_Columns[iCol].Key.LastIndexOf("::")))
                                        {
                                            string key = m_Columns[iCol].Key.Substring(indOfFirst + 2);
                                            object v = ((DataGridView)sender).Rows[e.RowIndex].Cells[iCurrCol].Value;
                                            if (string.IsNullOrEmpty(key) == false && v != null)
                                                oneSampleAllFormats[key] = v.ToString();
                                        }
                                    }
                                    // A validator that throws leaves the pair at (0, 0).
                                    minMax = m_Columns[iField].Validator.ValidationLimits(m_Columns[iField].ValidatorData, oneSampleAllFormats);

                                }
                                catch (Exception)
                                {
                                    // Validation failure
                                }

                                // Equal limits, including the (0, 0) left by a failure, mean the
                                // static Min and Max stay in force.
                                if (minMax.Key != minMax.Value)
                                {
                                    min = minMax.Key;
                                    max = minMax.Value;
                                }
                            }
                            if (val < min || val > max)
                            {
                                bCancelOut = true;
                                // The sentinel bounds pick the message: a double.MinValue minimum
                                // means only the maximum matters, and a double.MaxValue maximum
                                // means only the minimum matters.
                                if (min == double.MinValue)
                                {
                                    Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaption, MsgIds.ValidationMessageMax,
                                         MessageBoxIcon.Warning, new object[] { val, max });
                                }
                                else if (max == double.MaxValue)
                                {
                                    Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaption, MsgIds.ValidationMessageMin,
                                         MessageBoxIcon.Warning, new object[] { val, min });
                                }
                                else
                                {
                                    Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaption, MsgIds.ValidationMessage,
                                         MessageBoxIcon.Warning, new object[] { val, min, max });
                                }

                                // Restore the old value, clipped to the limits
                                if (((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Tag != null &&
                                    Double.TryParse(((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString(), out val) == true)
                                {
                                    // The old value from the Tag is put back clipped into range:
                                    // with limits 0 to 100 and 150 typed, a Tag of 40 restores 40
                                    // and a Tag of 140 restores 100. If the Tag is missing or not
                                    // numeric, the minimum is used. This restore leaves the
                                    // handler attached, so the restored value is validated again.
                                    if (val < min)
                                        ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = min;
                                    else if (val > max)
                                        ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = max;
                                    else
                                        ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = val;
                                }
                                else
                                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = min;
                            }
                        }
                    }
                }
                else if (iField >= 0 && (m_Columns[iField].TypeCode & DisplayFieldType.TimeInterval) != 0 &&
                    ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
                {
                    DateTime dt;
                    string sVal = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    // Needs exactly a 24-hour hour and minutes, so "07:30" passes and "25:00" is
                    // rejected.
                    if (DateTime.TryParseExact(sVal, "HH:mm", null, System.Globalization.DateTimeStyles.None, out dt) == false)
                    {
                        bCancelOut = true;

                        Localization.LocalizeMsgBox(this.FindForm(), MsgIds.ValidationCaptionTime, MsgIds.ValidationMessageTime,
                            MessageBoxIcon.Warning, new object[] { sVal });

                        // Restore the value, but don't fire handler
                        ((DataGridView)sender).CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
                        ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Tag;
                        ((DataGridView)sender).CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
                    }
                    else
                    {
                        // Make sure it is formatted as "HH:mm"
                        ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = dt.ToString("HH:mm");

                    }
                }

                if (bCancelOut == false)
                {
                    DataGridView dataGridViewSamples = (DataGridView)sender;
                    List<object> lisValues = new List<object>();

                    // Primary columns keep the accepted value in Tag as the new value to restore
                    // to; secondary Tags stay as set by UpdateCell.
                    if (e.ColumnIndex <= this.PrimaryColumnCount)
                        dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag = dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

                    // Builds a key/value list for the whole row, taking each column's Tag as the
                    // key.
                    for (int i = 0; i < dataGridViewSamples.Rows[e.RowIndex].Cells.Count; i++)
                    {
                        if (dataGridViewSamples.Rows[e.RowIndex].Cells[i].Value != null)
                        {
                            int idx = i - (m_bLineNumbers == true ? 1 : 0);
                            if (idx >= 0 && idx < m_Columns.Count)
                            {
                                // Link cells report the Tag, which holds the source value, instead
                                // of the thumbnail image.
                                if ((m_Columns[idx].TypeCode & DisplayFieldType.Link) == DisplayFieldType.Link)
                                    lisValues.Add(new KeyValuePair<string, string>(
                                        dataGridViewSamples.Columns[i].Tag.ToString(),
                                        dataGridViewSamples.Rows[e.RowIndex].Cells[i].Tag != null ? dataGridViewSamples.Rows[e.RowIndex].Cells[i].Tag.ToString() : String.Empty));
                                else if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(dataGridViewSamples.Columns[i]) == true &&
                                    typeof(ListItemHolder).IsInstanceOfType(dataGridViewSamples.Rows[e.RowIndex].Cells[i].Value) == true)
                                    lisValues.Add(new KeyValuePair<string, string>(
                                        dataGridViewSamples.Columns[i].Tag.ToString(),
                                        ((ListItemHolder)dataGridViewSamples.Rows[e.RowIndex].Cells[i].Value).Value.ToString()));
                                else
                                    lisValues.Add(new KeyValuePair<string, string>(
                                        dataGridViewSamples.Columns[i].Tag.ToString(),
                                        dataGridViewSamples.Rows[e.RowIndex].Cells[i].Value.ToString()));
                            }
                        }
                        else if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(dataGridViewSamples.Columns[i]) == true)
                        {
                            if (((DataGridViewComboBoxColumn)dataGridViewSamples.Columns[i]).Items.Count > 0)
                                lisValues.Add(new KeyValuePair<string, string>(
                                    dataGridViewSamples.Columns[i].Tag.ToString(),
                                    ((ListItemHolder)((DataGridViewComboBoxColumn)dataGridViewSamples.Columns[i]).Items[0]).Value.ToString()));
                            else
                                lisValues.Add(new KeyValuePair<string, string>(
                                    dataGridViewSamples.Columns[i].Tag.ToString(), String.Empty));
                        }
                        else
                            lisValues.Add(new KeyValuePair<string, string>(
                                    dataGridViewSamples.Columns[i].Tag.ToString(), String.Empty));
                    }

                    // Only rows bound to an object are reported, so edits in the new row raise
                    // nothing.
                    if (ContainedObjectChanged != null && dataGridViewSamples.Rows[e.RowIndex].Tag != null)
                    {
                        try
                        {
                            int col = e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0);
                            if (col >= 0 && col < m_Columns.Count)
                            {
                                ContainedObjectEventArgs args = null;

                                // Raise an event - Use KVP to decouple from Component Result
                                DataGridViewRow row = dataGridViewSamples.Rows[e.RowIndex];
                                // The changed field index excludes the numbering column, and the
                                // value is the link Tag or the cell text.
                                if ((m_Columns[col].TypeCode & DisplayFieldType.Link) == DisplayFieldType.Link)
                                    args = new ContainedObjectEventArgs(row.Tag, col,
                                        row.Cells[e.ColumnIndex].Tag == null ? String.Empty : row.Cells[e.ColumnIndex].Tag.ToString(), lisValues.ToArray(),
                                        dataGridViewSamples.Columns[e.ColumnIndex].HeaderText);
                                else
                                    args = new ContainedObjectEventArgs(row.Tag, col,
                                        row.Cells[e.ColumnIndex].Value == null ? String.Empty : row.Cells[e.ColumnIndex].Value.ToString(),
                                        lisValues.ToArray(), dataGridViewSamples.Columns[e.ColumnIndex].HeaderText);

                                this.SendContainedObjectChanged(args);
                            }
                        }
                        catch (Exception exc)
                        {
                            TracerUtils.Tracer.Exception(exc);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// When rows appear through the grid, for example from a double-click on the new row, asks
        /// the host through CreateRow for objects for rows that have none, renumbers the rows, and
        /// locks secondary cells that have no value.
        /// </summary>
        private void OnRowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            DataGridView dataGridViewSamples;
            try
            {
                dataGridViewSamples = (DataGridView)sender;
                // Without CreateRow this handler does nothing.
                if (CreateRow != null)
                {
                    try
                    {
                        // Detached so the numbering and read-only changes below are not validated;
                        // the finally block reattaches it.
                        dataGridViewSamples.CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
                        // Stops before the last row, which is the grid's new row.
                        for (int i = 0; i < dataGridViewSamples.Rows.Count - 1; i++)
                        {
                            if (m_bLineNumbers == true)
                            {
                                dataGridViewSamples.Rows[i].Cells[0].Value = i + 1;
                                dataGridViewSamples.Rows[i].Cells[0].Tag = i + 1;
                            }
                            // A row needs an object when its Tag is null or still holds the
                            // double-click args stored by OnGridCellDoubleClick.
                            if (dataGridViewSamples.Rows[i].Tag == null ||
                                typeof(DataGridViewCellEventArgs).IsInstanceOfType(dataGridViewSamples.Rows[i].Tag) == true)
                            {
                                DataGridViewCellEventArgs dblClickArgs = (DataGridViewCellEventArgs)dataGridViewSamples.Rows[i].Tag;
                                if (dblClickArgs != null)
                                {
                                    // The row index and grid position are captured for the
                                    // callback, which may run later when the host has created the
                                    // object.
                                    int index = i;
                                    int sampleIndex = 0;
                                    // Find the grid
                                    for (; sampleIndex < m_sampleGrids.Count; sampleIndex++)
                                    {
                                        if (m_sampleGrids[sampleIndex].Key == dataGridViewSamples)
                                            break;
                                    }
                                    // The grid should always be in the list; index 0 is a fallback
                                    // so the callback still has a grid.
                                    if (sampleIndex == m_sampleGrids.Count)
                                        // Not found, use sample index 0
                                        sampleIndex = 0;

                                    // Cater for when we select the last row because then it has the wrong index
                                    List<Point> selectedCells = new List<Point>();
                                    foreach (DataGridViewCell cell in dataGridViewSamples.SelectedCells)
                                        selectedCells.Add(new Point(cell.RowIndex == dataGridViewSamples.Rows.Count - 1 ? cell.RowIndex - 1 : cell.RowIndex, cell.ColumnIndex));

                                    // Once the host supplies the object, the callback stores it in
                                    // the row Tag, restores the selection and replays the
                                    // double-click so the clicked field opens for editing.
                                    CreateRow(this, new CreateRowEventArgs(i, dataGridViewSamples, delegate(object o)
                                    {
                                        try
                                        {
                                            dataGridViewSamples = m_sampleGrids[sampleIndex].Key;
                                            dataGridViewSamples.Rows[index].Tag = o;

                                            // Re-select the chosen cells
                                            foreach (Point cell in selectedCells)
                                                dataGridViewSamples.Rows[cell.X].Cells[cell.Y].Selected = true;

                                            OnGridCellDoubleClick(dataGridViewSamples, new DataGridViewCellEventArgs(dblClickArgs.ColumnIndex, index));
                                        }
                                        catch (Exception exc)
                                        {
                                            TracerUtils.Tracer.Exception(exc);
                                        }
                                    }));
                                }
                                else
                                    CreateRow(this, new CreateRowEventArgs(i, dataGridViewSamples));


                                // Secondary cells with no value are made read-only; the loop stops
                                // before the last column.
                                for (int iCol = this.PrimaryColumnCount + 1; iCol < dataGridViewSamples.Columns.Count - 1; iCol++)
                                {
                                    if (dataGridViewSamples.Rows[i].Cells[iCol].Tag == null)
                                        dataGridViewSamples.Rows[i].Cells[iCol].ReadOnly = true;
                                }
                            }
                        }

                        // New rows change the grid height, so the layout is redone.
                        OnSize(null, null);
                    }
                    finally
                    {
                        dataGridViewSamples.CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Holds one list only; when several grids are in column-select mode, the last one scanned
        /// wins.
        /// </summary>
        private List<int> m_storeSelCols = null;
        /// <summary>
        /// Records which column indices are selected in grids that are in column-select mode.
        /// </summary>
        public void StoreSelectedCols()
        {
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.SelectionMode == DataGridViewSelectionMode.FullColumnSelect)
                {
                    m_storeSelCols = new List<int>();
                    for (int iCol = 0; iCol < kvp.Key.ColumnCount; iCol++)
                    {
                        if (kvp.Key.Columns[iCol].Selected == true)
                            m_storeSelCols.Add(iCol);
                    }
                }
            }
        }
        /// <summary>
        /// Selects exactly the stored indices in every grid that is in column-select mode; it does
        /// nothing until StoreSelectedCols has run.
        /// </summary>
        public void RestoreSelectedCols()
        {
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.SelectionMode == DataGridViewSelectionMode.FullColumnSelect && m_storeSelCols != null)
                {
                    for (int iCol = 0; iCol < kvp.Key.ColumnCount; iCol++)
                    {
                        kvp.Key.Columns[iCol].Selected = m_storeSelCols.Contains(iCol);
                    }
                }
            }
        }

        #endregion Grid Events

        #region Row Col TOOLSTRIP
        /// <summary>
        /// Raised after any cell edit has been committed.
        /// </summary>
        public event EventHandler ToolbarUndoEvent;
        /// <summary>
        /// Not raised while a cell is being edited.
        /// </summary>
        public event EventHandler ToolbarRedoEvent;
        /// <summary>
        /// Method to create the RowColumnToolStrip and its events
        /// </summary>
        private void CreateRowColToolstrip()
        {
            if (m_rowcolToolStrip != null)
            {
                // The old strip is removed and disposed before the new one takes its place.
                Controls.Remove(m_rowcolToolStrip);
                m_rowcolToolStrip.Dispose();
            }

            // Create new and add events
            m_rowcolToolStrip = new RowColumnToolStrip();
            m_rowcolToolStrip.ToolbarUndoEvent += new EventHandler(OnToolbarUndo);
            m_rowcolToolStrip.ToolbarRedoEvent += new EventHandler(OnToolbarRedo);
            m_rowcolToolStrip.ToolbarAddRowsEvent += new EventHandler(OnToolbarAddRows);
            m_rowcolToolStrip.ToolbarAddRowsWithIncrementEvent += new EventHandler(OnToolbarAddRowsAndIncrement);
            m_rowcolToolStrip.ToolbarFillColumnEvent += new EventHandler(OnToolbarFillColumn);
            m_rowcolToolStrip.ToolbarFillColumnWithIncrementEvent += new EventHandler(OnToolbarFillColumnAndIncrement);

            Graphics g = this.CreateGraphics();
            SizeF sz = g.MeasureString("XX", FontHeading);
            g.Dispose();

            Controls.Add(m_rowcolToolStrip);

            // With no Project it sits 3 pixels right of the host strip, or at x = 3; with a
            // Project it is anchored right, 21 pixels in from the heading grid's right edge.
            if (String.IsNullOrEmpty(Project) == true)
            {
                m_rowcolToolStrip.Anchor = (AnchorStyles.Top | AnchorStyles.Left);
                m_rowcolToolStrip.Location = new Point(
                    m_toolStrip == null ? 3 : m_toolStrip.Right + 3, (int)sz.Height + 2);
            }
            else
            {
                m_rowcolToolStrip.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
                m_rowcolToolStrip.Location = new Point(
                    dataGridViewSampleHeadings.Right - m_rowcolToolStrip.Width - 21, (int)sz.Height + 2);
            }
            m_rowcolToolStrip.Tag = this;
            // Uses the stored flag so a recreated strip keeps the visibility set through
            // ShowRowColToolstrip.
            m_rowcolToolStrip.Visible = m_bShowRowColToolstrip;
        }

        /// <summary>
        /// Commits any cell edit before raising the event, so the host sees the committed value.
        /// </summary>
        private void OnToolbarUndo(object sender, EventArgs e)
        {
            try
            {
                if (ToolbarUndoEvent != null)
                {
                    EndCurrentEdit();
                    ToolbarUndoEvent(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Raises ToolbarRedoEvent unless a cell is still being edited.
        /// </summary>
        private void OnToolbarRedo(object sender, EventArgs e)
        {
            try
            {
                // If a cell is being edited, then exit immediately - issue 000130
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    if (kvp.Key.CurrentCell != null && kvp.Key.CurrentCell.IsInEditMode == true)
                        return;
                }

                if (ToolbarRedoEvent != null)
                    ToolbarRedoEvent(this, new EventArgs());
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Adds template rows to the last grid; RowsAdded is detached so rows the host inserts do
        /// not each trigger CreateRow again.
        /// </summary>
        private void OnToolbarAddRows(object sender, EventArgs e)
        {
            try
            {
                DataGridView dataGridViewSamples = m_sampleGrids[m_sampleGrids.Count - 1].Key;
                dataGridViewSamples.RowsAdded -= this.OnRowsAdded;
                try
                {
                    EndCurrentEdit();
                    CreateTemplateRows(dataGridViewSamples, false);
                }
                finally
                {
                    // Reattached in finally so the grid keeps asking for objects for rows the user
                    // adds later.
                    dataGridViewSamples.RowsAdded += this.OnRowsAdded;
                }
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Asks the host for NumberOfRows new rows after a template row and returns that row's
        /// index. The template is the last entry of SelectedRows, or with no selection the last
        /// data row: RowCount 5 gives 3, since the last row is the new row. With one row or none,
        /// the position stays 0 with no template.
        /// </summary>
        private int CreateTemplateRows(DataGridView _dataGridViewSamples, bool _incrementValues)
        {
            ContainedObjectDisplay.CreateRowEventArgs cargs = new CreateRowEventArgs(0);

            cargs.NumberOfRows = m_rowcolToolStrip.NumberOfRows;
            cargs.IncrementValues = _incrementValues;

            if (_dataGridViewSamples.SelectedRows.Count == 0)
            {
                if (_dataGridViewSamples.RowCount > 1)
                {
                    cargs.iInsertPos = _dataGridViewSamples.RowCount - 2;
                    cargs.ObjectTemplate = _dataGridViewSamples.Rows[cargs.iInsertPos].Tag;
                }
            }
            else
            {
                cargs.iInsertPos = _dataGridViewSamples.SelectedRows[
                    _dataGridViewSamples.SelectedRows.Count - 1].Index;
                cargs.ObjectTemplate = _dataGridViewSamples.Rows[cargs.iInsertPos].Tag;
            }
            // CreateRow is called directly, so it must be set before a toolbar add is used; a null
            // delegate throws and the caller traces it.
            CreateRow(this, cargs);

            return cargs.iInsertPos;
        }

        /// <summary>
        /// Adds template rows like OnToolbarAddRows, then fills them with incremented values.
        /// </summary>
        private void OnToolbarAddRowsAndIncrement(object sender, EventArgs e)
        {
            int iTemplateRow = -1;
            try
            {
                DataGridView dataGridViewSamples = m_sampleGrids[m_sampleGrids.Count - 1].Key;

                // Remove events temporarily
                dataGridViewSamples.RowsAdded -= this.OnRowsAdded;
                try
                {
                    EndCurrentEdit();
                    iTemplateRow = CreateTemplateRows(dataGridViewSamples, true);
                }
                finally
                {
                    dataGridViewSamples.RowsAdded += this.OnRowsAdded;
                }
            }
            catch (Exception ex)
            {
                TracerUtils.Tracer.Exception(ex);
            }


            // We do this on another thread "invokes" transparently
            try
            {
                // The worker's Invoke waits until the UI thread has finished this handler, so the
                // increment runs only after the host has inserted the new rows.
                Preferences.AllocateThread(new ThreadStart(delegate()
                {
                    try
                    {
                        // Needs to be re-invoked on main thread because stuff used in create template gets called back
                        this.Invoke((MethodInvoker)delegate()
                        {
                            try
                            {
                                AddRowsAndIncrement(iTemplateRow);
                            }
                            catch (Exception exc)
                            {
                                TracerUtils.Tracer.Exception(exc, true, false);
                            }
                        });
                    }
                    catch (Exception exc)
                    {
                        TracerUtils.Tracer.Exception(exc, true, false);
                    }
                }), "AddRowsAndIncrement").Start();
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Writes values into the NumberOfRows rows right below the template row, counting up from
        /// its numbers. Column 0 is skipped. Numbers go up by 1 for each row, keeping the
        /// template's decimal places; text ending in a number keeps its prefix; everything else is
        /// copied unchanged.
        /// </summary>
        private void AddRowsAndIncrement(int _templateRow)
        {
            try
            {
                DataGridView dataGridViewSamples = m_sampleGrids[m_sampleGrids.Count - 1].Key;
                // Needs at least one data row besides the new row.
                if (dataGridViewSamples.RowCount > 1)
                {
                    for (int iCol = 1; iCol < dataGridViewSamples.ColumnCount; iCol++)
                    {
                        object tplVal = dataGridViewSamples.Rows[_templateRow].Cells[iCol].Value;
                        int iSigDecimal = 0;
                        double dVal = 0.0;
                        string sText = String.Empty;

                        bool bIgnoreText = false;
                        if (tplVal != null)
                        {
                            // Only visible, writable cells holding a string, double or int take
                            // part in counting up.
                            if ((typeof(string).IsInstanceOfType(tplVal) == true ||
                                typeof(double).IsInstanceOfType(tplVal) == true ||
                                typeof(int).IsInstanceOfType(tplVal) == true) &&
                                dataGridViewSamples.Rows[_templateRow].Cells[iCol].ReadOnly == false &&
                                dataGridViewSamples.Rows[_templateRow].Cells[iCol].Visible == true)
                            {
                                sText = tplVal.ToString();
                                // For a plain number, the decimals are counted from the culture's
                                // decimal separator: "1.50" counts up as "2.50", "3.50", while a
                                // double 1.5 turns into "1.5" and counts up with one decimal.
                                if (double.TryParse(sText, out dVal) == true)
                                {
                                    bIgnoreText = true;

                                    int indOfMantissa;
                                    // # sig decimal
                                    if (0 <= (indOfMantissa = sText.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)))
                                        iSigDecimal = sText.Length - (indOfMantissa + 1);
                                    sText = String.Empty;
                                }
                                else
                                {
                                    // Check the end of the string for a number
                                    int i = sText.Length - 1;
                                    // Scans back over trailing digits and dots to find a numeric
                                    // suffix.
                                    for (; i >= 0; i--)
                                    {
                                        if (Char.IsDigit(sText[i]) == false && sText[i] != '.')
                                            break;
                                    }
                                    // No suffix, or one that does not parse, means the text is
                                    // copied unchanged.
                                    if (i >= (sText.Length - 1) || double.TryParse(sText.Substring(i + 1), out dVal) == false)
                                        sText = String.Empty;
                                    else
                                    {
                                        bIgnoreText = true;

                                        int indOfMantissa;
                                        // # sig decimal
                                        if (0 <= (indOfMantissa = sText.Substring(i + 1).IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)))
                                            iSigDecimal = sText.Substring(i + 1).Length - (indOfMantissa + 1);
                                        // Keeps the prefix, so "Tray9" over three rows becomes
                                        // "Tray10", "Tray11" and "Tray12".
                                        sText = sText.Substring(0, i + 1);
                                    }
                                }
                            }
                        }

                        for (int i = 0; i < m_rowcolToolStrip.NumberOfRows; i++)
                        {
                            object newTplVal = tplVal;

                            if (bIgnoreText == true)
                            {
                                if (typeof(string).IsInstanceOfType(tplVal) == true)
                                    newTplVal = sText + (dVal + i + 1).ToString("0" + (iSigDecimal > 0 ? "." + (new string('0', iSigDecimal)) : ""));
                                else if (typeof(double).IsInstanceOfType(tplVal) == true)
                                   newTplVal = Convert.ToDouble((dVal + i + 1).ToString("0" + (iSigDecimal > 0 ? "." + (new string('0', iSigDecimal)) : "")));
                                else if (typeof(int).IsInstanceOfType(tplVal) == true)
                                   newTplVal = Convert.ToInt32((dVal + i + 1).ToString("0" + (iSigDecimal > 0 ? "." + (new string('0', iSigDecimal)) : "")));
                            }

                            // Assumes the host inserted exactly NumberOfRows rows directly after
                            // the template.
                            dataGridViewSamples.Rows[i + _templateRow + 1].Cells[iCol].Value = newTplVal;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Copies one source row's values down the chosen columns of every grid. It fills only
        /// selected rows, or every row when columns are selected, and never the source row or a
        /// grid's last row.
        /// </summary>
        private void OnToolbarFillColumn(object sender, EventArgs e)
        {
            try
            {
                TracerUtils.Tracer.Info("Start Fill Column");
                // Selected cell is the first in the list
                DataGridViewRow selectedRow = null;
                if (m_sampleGrids.Count > 0)
                {
                    KeyValuePair<DataGridView, Control> kvpFirst = m_sampleGrids[0];
                    // In column mode the source is the first row of the first grid that has rows.
                    if (kvpFirst.Key.SelectedColumns.Count > 0)
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            if (kvp.Key.RowCount > 0)
                            {
                                selectedRow = kvp.Key.Rows[0];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the source is the first selected row of the last grid that has
                        // any selected row, because the break leaves only the inner loop.
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            for (int iRow = 0; iRow < kvp.Key.RowCount; iRow++)
                            {
                                if (kvp.Key.Rows[iRow].Selected == true)
                                {
                                    selectedRow = kvp.Key.Rows[iRow];
                                    break;
                                }
                            }
                        }
                    }
                }

                if (selectedRow != null)
                {
                    foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    {
                        // The last row is the grid's new row and is never filled.
                        int iRowLimit = kvp.Key.RowCount - 1;

                        // Get a list of columns to fill
                        List<int> lisSelCols = new List<int>();

                        for (int i = 0; i < kvp.Key.SelectedColumns.Count; i++)
                            lisSelCols.Add(kvp.Key.SelectedColumns[i].Index);

                        // Check if selected headings / cells
                        if (lisSelCols.Count == 0)
                        {
                            if (kvp.Key.CurrentCell.ColumnIndex == 0)
                            {
                                // Select all columns
                                for (int i = 0; i < kvp.Key.Columns.Count; i++)
                                    lisSelCols.Add(i);
                            }
                            else
                                lisSelCols.Add(kvp.Key.CurrentCell.ColumnIndex);
                        }

                        for (int i = 0; i < lisSelCols.Count; i++)
                        {
                            int iColIndex = lisSelCols[i];

                            // We don't want to try to set values on the row heads
                            // #p06 don't dare try if it is the last column and it is readonly - the other cells (10 cell wide) will have the same problem.
                            if (iColIndex > 0 && iColIndex < kvp.Key.Columns.Count &&

                                            (kvp.Key.Columns[iColIndex].ReadOnly == false ||
                                             (iColIndex < kvp.Key.Columns.Count - 1 && kvp.Key.Columns[iColIndex].ReadOnly == true && kvp.Key.Columns[iColIndex + 1].ReadOnly == false)))
                            {

                                // The value is read from the source row once per column.
                                object fillValue = selectedRow.Cells[iColIndex].Value;

                                for (int iRow = 0; iRow < iRowLimit; iRow++)
                                {
                                    // Don't update the "selected" column
                                    if (kvp.Key.Rows[iRow] != selectedRow)
                                    {
                                        // Fills the row if it is selected or if any column is
                                        // selected in this grid.
                                        if (kvp.Key.Rows[iRow].Selected == true || kvp.Key.SelectedColumns.Count > 0)
                                        {
                                            // If it is a read only column and the next column is visible and not read only then we are a time
                                            // entry and need to update the next cell
                                            if (iColIndex < kvp.Key.Columns.Count - 1 && selectedRow.Cells[iColIndex].ReadOnly == true &&
                                                selectedRow.Cells[iColIndex].Visible == true && selectedRow.Cells[iColIndex + 1].Visible == false)
                                            {
                                                kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(this.OnCellValueChanged);
                                                kvp.Key.Rows[iRow].Cells[iColIndex + 1].Value = selectedRow.Cells[iColIndex + 1].Value;
                                                kvp.Key.CellValueChanged += new DataGridViewCellEventHandler(this.OnCellValueChanged);
                                                kvp.Key.Rows[iRow].Cells[iColIndex].Value = fillValue;
                                            }
                                            else if (kvp.Key.Rows[iRow].ReadOnly == false && kvp.Key.Rows[iRow].Cells[iColIndex].ReadOnly == false)
                                                kvp.Key.Rows[iRow].Cells[iColIndex].Value = fillValue;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                // Trace markers bracket the fill.
                TracerUtils.Tracer.Info("End Fill Column");
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }
        /// <summary>
        /// Works like OnToolbarFillColumn, but each filled cell gets the next increment of the
        /// source value, counting in row order. For example, in column mode with source "S5" in row
        /// 1 of four rows and a new row, rows 0, 2 and 3 get "S6", "S7" and "S8".
        /// </summary>
        private void OnToolbarFillColumnAndIncrement(object sender, EventArgs e)
        {
            try
            {
                // Selected cell is the first in the list
                DataGridViewRow selectedRow = null;
                if (m_sampleGrids.Count > 0)
                {
                    KeyValuePair<DataGridView, Control> kvpFirst = m_sampleGrids[0];
                    if (kvpFirst.Key.SelectedColumns.Count > 0)
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            if (kvp.Key.RowCount > 0)
                            {
                                selectedRow = kvp.Key.Rows[0];
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            for (int iRow = 0; iRow < kvp.Key.RowCount; iRow++)
                            {
                                if (kvp.Key.Rows[iRow].Selected == true)
                                {
                                    selectedRow = kvp.Key.Rows[iRow];
                                    break;
                                }
                            }
                        }
                    }
                }

                if (selectedRow != null)
                {
                    foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    {
                        int iRowLimit = kvp.Key.RowCount - 1;

                        // Get a list of columns to fill
                        List<int> lisSelCols = new List<int>();

                        for (int i = 0; i < kvp.Key.SelectedColumns.Count; i++)
                            lisSelCols.Add(kvp.Key.SelectedColumns[i].Index);

                        // Check if selected headings / cells
                        if (lisSelCols.Count == 0)
                        {
                            if (kvp.Key.CurrentCell.ColumnIndex == 0)
                            {
                                // Select all columns
                                for (int i = 0; i < kvp.Key.Columns.Count; i++)
                                    lisSelCols.Add(i);
                            }
                            else
                                lisSelCols.Add(kvp.Key.CurrentCell.ColumnIndex);
                        }

                        for (int i = 0; i < lisSelCols.Count; i++)
                        {
                            int iColIndex = lisSelCols[i];

                            // Unlike the plain fill, this does not check that the column index is
                            // below the column count.
                            if (iColIndex > 0 &&
                                (kvp.Key.Columns[iColIndex].ReadOnly == false ||
                                 (iColIndex < kvp.Key.Columns.Count - 1 && kvp.Key.Columns[iColIndex].ReadOnly == true && kvp.Key.Columns[iColIndex + 1].ReadOnly == false)))
                            {

                                object newVal = selectedRow.Cells[iColIndex].Value;
                                int iSigDecimal = 0;
                                double dVal = 0.0;
                                string sText = String.Empty;

                                bool bIgnoreText = false;
                                if (newVal != null)
                                {
                                    // Only writable, visible source cells take part in counting,
                                    // so time pairs, whose visible cell is read-only, are copied
                                    // unchanged.
                                    if ((typeof(string).IsInstanceOfType(newVal) == true ||
                                        typeof(double).IsInstanceOfType(newVal) == true ||
                                        typeof(int).IsInstanceOfType(newVal) == true) &&
                                        selectedRow.Cells[iColIndex].ReadOnly == false &&
                                        selectedRow.Cells[iColIndex].Visible == true)
                                    {
                                        sText = newVal.ToString();
                                        if (double.TryParse(sText, out dVal) == true)
                                        {
                                            bIgnoreText = true;

                                            int indOfMantissa;
                                            // # sig decimal
                                            if (0 <= (indOfMantissa = sText.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)))
                                                iSigDecimal = sText.Length - (indOfMantissa + 1);
                                            sText = String.Empty;
                                        }
                                        else
                                        {
                                            // Check the end of the string for a number
                                            int k = sText.Length - 1;
                                            for (; k >= 0; k--)
                                            {
                                                if (Char.IsDigit(sText[k]) == false && sText[k] != '.')
                                                    break;
                                            }
                                            if (k >= (sText.Length - 1) || double.TryParse(sText.Substring(k + 1), out dVal) == false)
                                                sText = String.Empty;
                                            else
                                            {
                                                bIgnoreText = true;

                                                int indOfMantissa;
                                                // # sig decimal
                                                if (0 <= (indOfMantissa = sText.Substring(k + 1).IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)))
                                                    iSigDecimal = sText.Substring(k + 1).Length - (indOfMantissa + 1);
                                                sText = sText.Substring(0, k + 1);
                                            }
                                        }
                                    }
                                }

                                for (int iRow = 0; iRow < iRowLimit; iRow++)
                                {

                                    // Don't update the "selected" column
                                    if (kvp.Key.Rows[iRow] != selectedRow)
                                    {
                                        if (kvp.Key.Rows[iRow].Selected == true || kvp.Key.SelectedColumns.Count > 0)
                                        {
                                            if (kvp.Key.Rows[iRow].Cells[iColIndex].ReadOnly == false ||
                                                    (iColIndex < kvp.Key.Columns.Count - 1 && selectedRow.Cells[iColIndex].ReadOnly == true &&
                                                     selectedRow.Cells[iColIndex].Visible == true && selectedRow.Cells[iColIndex + 1].Visible == false))
                                            {
                                                // We are a time column and need to increment the hidden column
                                                if (iColIndex < kvp.Key.Columns.Count - 1 && selectedRow.Cells[iColIndex].ReadOnly == true &&
                                                     selectedRow.Cells[iColIndex].Visible == true && selectedRow.Cells[iColIndex + 1].Visible == false)
                                                {
                                                    kvp.Key.Rows[iRow].Cells[iColIndex + 1].Value = selectedRow.Cells[iColIndex + 1].Value;
                                                }
                                            
                                                // Make sure it is not a tray"n" or Line"n"
                                                if (bIgnoreText == true)
                                                {
                                                    // Each filled row moves the count on by 1 before the
                                                    // value is formatted.
                                                    dVal++;										
                                                    if (typeof(string).IsInstanceOfType(newVal) == true)
                                                        newVal = sText + dVal.ToString("0" + (iSigDecimal > 0 ? "." + new string('0', iSigDecimal) : ""));
                                                    else if (typeof(double).IsInstanceOfType(newVal) == true)
                                                        newVal = Convert.ToDouble(dVal.ToString("0" + (iSigDecimal > 0 ? "." + new string('0', iSigDecimal) : "")));
                                                    else if (typeof(int).IsInstanceOfType(newVal) == true)
                                                        newVal = Convert.ToInt32(dVal.ToString("0" + (iSigDecimal > 0 ? "." + new string('0', iSigDecimal) : "")));

                                                }

                                                // Non-counting values are written unchanged;
                                                // counting ones have their new value formatted
                                                // above.
                                                kvp.Key.Rows[iRow].Cells[iColIndex].Value = newVal;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        #endregion Row Col TOOLSTRIP

        #region ContextMenu Methods
        /// <summary>
        /// Registers or extends an entry keyed by name. An existing entry gets the new columns
        /// merged without repeats and its handler and hide flag replaced, but keeps its first
        /// objAdditional. A null column list leaves a new entry showing on every column.
        /// </summary>
        public void AddContextMenuItem(string sName, object objAdditional,
            int[] arrCols, bool bROHide, ContainedObjectEventHandler evt)
        {
            try
            {
                // Check to see if the item has been added to the ContextMenu
                AdditionalContextMenuItem item = null;
                foreach (AdditionalContextMenuItem amenu in m_listAdditionalMenuItems)
                {
                    if (amenu.sName == sName)
                    {
                        item = amenu;
                        break;
                    }
                }
                if (item == null)
                {
                    // Create a new menu item
                    item = new AdditionalContextMenuItem();
                    item.sName = sName;
                    item.arrCols = new List<int>();
                    item.objAdditional = objAdditional;
                    m_listAdditionalMenuItems.Add(item);
                }

                if (arrCols != null)
                {
                    // Add all the parameter columns
                    foreach (int i in arrCols)
                    {
                        if (!item.arrCols.Contains(i))
                            item.arrCols.Add(i);
                    }
                }

                item.evtHandler = evt;
                item.bHideWhenReadOnly = bROHide;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Removes the first entry with this name; the break matters because changing the list
        /// while the foreach continues would throw.
        /// </summary>
        public void RemoveContextMenuItem(string sName)
        {
            try
            {
                foreach (AdditionalContextMenuItem item in m_listAdditionalMenuItems)
                {
                    if (item.sName == sName)
                    {
                        m_listAdditionalMenuItems.Remove(item);
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Removes this column from every entry; entries left with no columns are dropped, while
        /// entries that never had columns are left alone because Contains is false for them.
        /// </summary>
        public void RemoveContextMenuItem(int iCol)
        {
            try
            {
                List<AdditionalContextMenuItem> amrem = new List<AdditionalContextMenuItem>();
                foreach (AdditionalContextMenuItem amenu in m_listAdditionalMenuItems)
                {
                    if (amenu.arrCols.Contains(iCol))
                    {
                        amenu.arrCols.Remove(iCol);
                        if (amenu.arrCols.Count == 0)
                            amrem.Add(amenu);
                    }
                }


                // Removal happens after the scan, because the list cannot change while it is being
                // walked.
                foreach (AdditionalContextMenuItem item in amrem)
                {
                    if (m_listAdditionalMenuItems.Contains(item))
                        m_listAdditionalMenuItems.Remove(item);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }


        #endregion ContextMenu Methods

        #region Private Methods
        /// <summary>
        /// Builds a path with two top corner arcs of diameter twice the radius and a straight
        /// bottom edge, inset horizontally by lw; a radius of 32 gives 64-pixel arcs.
        /// </summary>
        private GraphicsPath RoundRect(Rectangle rect, int radius, int lw)
        {
            GraphicsPath gp = new GraphicsPath();
            try
            {
                int X = rect.X, Y = rect.Y, W = rect.Width, H = rect.Height, R = radius * 2;
                gp.AddArc(X + lw, Y, R, R, 180, 90);
                gp.AddArc(X + (W - R - lw), Y, R, R, 270, 90);
                gp.AddLine(X + (W - 1), Y + H, X + 1, Y + H);
                gp.CloseFigure();
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
            return gp;
        }

        /// <summary>
        /// Paints the header band above the group headings into an off-screen bitmap, then copies
        /// it to the screen. With a Project set, it draws right-aligned labels, the project and
        /// path values, and the caption at the top right.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                Rectangle rect = this.ClientRectangle;
                rect.Width -= 1;
                rect.Height -= 2;
                rect.X += 1;

                // Nothing is drawn when the client area is too small, which also avoids creating a
                // zero-sized bitmap.
                if (rect.Width <= 0 || rect.Height <= 0)
                    return;

                // Draw onto an off-screen image first, then copy it to the control
                Bitmap _img = null;

                try
                {
                    _img = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);

                    using (Graphics _gpx = Graphics.FromImage(_img))
                    {
                        PaintEventArgs _pe = new PaintEventArgs(_gpx, pe.ClipRectangle);

                        GraphicsPath gp = RoundRect(rect, 32, 1);

                        Brush bb = new SolidBrush(this.BackColor);
                        // The band from the top edge down to the group headings is filled with the
                        // back colour and outlined.
                        _pe.Graphics.FillRectangle(bb, new Rectangle(0, 0, Width, dataGridViewGroupHeadings.Top));
                        _pe.Graphics.DrawRectangle(Pens.Black, new Rectangle(0, 0, Width, dataGridViewGroupHeadings.Top));

                        SizeF size = _pe.Graphics.MeasureString(Localization.LocalizeString(MsgIds.HeaderProject), Font);
                        SizeF size2 = _pe.Graphics.MeasureString(Localization.LocalizeString(MsgIds.HeaderPath), Font);
                        // The wider of the two labels sets the label column; with no Project the
                        // path label's width is used.
                        if (size2.Width > size.Width || String.IsNullOrEmpty(Project) == true)
                            size = size2;

                        Rectangle rectCaption = this.ClientRectangle;

                        if (String.IsNullOrEmpty(Project) == true)
                        {
                            if (String.IsNullOrEmpty(ProjectPath) == false)
                            {
                            }
                        }
                        else
                        {
                            size2 = _pe.Graphics.MeasureString(Localization.LocalizeString(MsgIds.HeaderProject), Font);
                            // Each label is right-aligned to x = 5 plus the label column width,
                            // and its value starts 5 pixels further right.
                            _pe.Graphics.DrawString(Localization.LocalizeString(MsgIds.HeaderProject), Font, Brushes.Black,
                                new PointF(rectCaption.Left + 5 + (size.Width - size2.Width), rectCaption.Top + 5));
                            _pe.Graphics.DrawString(Project, Font, Brushes.Black, new PointF(rectCaption.Left + 10 + size.Width, rectCaption.Top + 5));

                            if (String.IsNullOrEmpty(ProjectPath) == false)
                            {
                                size2 = _pe.Graphics.MeasureString(Localization.LocalizeString(MsgIds.HeaderPath), Font);
                                _pe.Graphics.DrawString(Localization.LocalizeString(MsgIds.HeaderPath), Font, Brushes.Black,
                                    new PointF(rectCaption.Left + 5 + (size.Width - size2.Width), dataGridViewGroupHeadings.Top - (size.Height + 5)));
                                _pe.Graphics.DrawString(ProjectPath, Font, Brushes.Black, new PointF(rectCaption.Left + 10 + size.Width, dataGridViewGroupHeadings.Top - (size.Height + 5)));
                            }
                            size = _pe.Graphics.MeasureString(Caption, Font);
                            // The caption is right-aligned 5 pixels from the right edge.
                            _pe.Graphics.DrawString(Caption, Font, Brushes.Black,
                                new PointF(rectCaption.Left + (this.Width - (size.Width + 5)), rectCaption.Top + 5));
                        }
                        gp.Dispose();
                        bb.Dispose();
                        // The base paint is pointed at the bitmap's graphics, so Paint handlers
                        // draw into the buffer as well.
                        base.OnPaint(_pe);
                    }
                    // The buffer is disposed in finally after being drawn, so nothing is left
                    // holding it.
                    pe.Graphics.DrawImage(_img, this.ClientRectangle.Location);
                }
                finally
                {
                    // Dispose of temporary bitmap
                    if (_img != null)
                        _img.Dispose();
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc, true, false);
            }
        }

        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Adds a row and sets its tooltip. The new row's index is taken before the add: the row
        /// count minus the new row, so 4 rows with a new row gives index 3. The tooltip goes on the
        /// first field cell, which is index 1 with line numbers on. If the grid did not exist
        /// before the call, no tooltip is set.
        /// </summary>
        public void AddItem(GridKey objSrcCont, object objSrc, object[] arrValues, string sTooltip)
        {
            int value = 0;
            DataGridView d = null;
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.Tag == objSrcCont)
                {
                    d = kvp.Key;
                    value = d.Rows.Count;
                    // correct for new row
                    if (d.AllowUserToAddRows)
                        value--;
                    break;
                }
            }

            AddItem(objSrcCont, objSrc, arrValues);

            if (d != null && String.IsNullOrEmpty(sTooltip) == false)
                d.Rows[value].Cells[m_bLineNumbers == true ? 1 : 0].ToolTipText = sTooltip;
        }

        /// <summary>
        /// Adds with the window background and black text.
        /// </summary>
        public void AddItem(GridKey objSrcCont, object objSrc, object[] arrValues)
        {
            AddItem(objSrcCont, objSrc, arrValues, SystemColors.Window, Color.Black);
        }
        /// <summary>
        /// Adds the row first, then takes the last data row as the new one, leaving out the new
        /// row; the tooltip is skipped when no data row exists.
        /// </summary>
        public void AddItem(GridKey objSrcCont, object objSrc, object[] arrValues, Color clr, Color foreColour, string sTooltip)
        {
            AddItem(objSrcCont, objSrc, arrValues, clr, foreColour);

            // Set the tooltip
            int value = 0;
            DataGridView d = null;
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.Tag == objSrcCont)
                {
                    d = kvp.Key;
                    // the item just added is the last row
                    value = d.Rows.Count - 1;
                    // correct for new row
                    if (d.AllowUserToAddRows)
                        value--;
                    break;
                }
            }
            if (d != null && value >= 0 && String.IsNullOrEmpty(sTooltip) == false)
                d.Rows[value].Cells[m_bLineNumbers == true ? 1 : 0].ToolTipText = sTooltip;

        }
        /// <summary>
        /// Finds the grid by comparing GridKey references and creates it on first use, so the first
        /// item with a given key also creates its grid.
        /// </summary>
        public void AddItem(GridKey objSrcCont, object objSrc, object[] arrValues, Color clr, Color foreColour)
        {
            DataGridView dataGridViewSamples = null;
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                if (kvp.Key.Tag == objSrcCont)
                {
                    dataGridViewSamples = kvp.Key;
                    break;
                }
            }

            if (dataGridViewSamples == null)
                dataGridViewSamples = AddContainedObjectGrid(objSrcCont);

            if (dataGridViewSamples != null)
                this.AddItem(dataGridViewSamples, objSrcCont, objSrc, arrValues, clr, foreColour);
        }

        /// <summary>
        /// Adds one row bound to objSrc and fills it through UpdateItem, then recomputes widths and
        /// layout. RowsAdded is detached so CreateRow is not asked for an object this row already
        /// has.
        /// </summary>
        private void AddItem(DataGridView dataGridViewSamples, GridKey objSrcCont, object objSrc, object[] arrValues, Color clr, Color foreColour)
        {
            // Marshals the whole add onto the grid's thread and returns.
            if (dataGridViewSamples.InvokeRequired == true)
            {
                dataGridViewSamples.Invoke((MethodInvoker)delegate { AddItem(dataGridViewSamples, objSrcCont, objSrc, arrValues, clr, foreColour); });

                return;
            }

            try
            {
                dataGridViewSamples.RowsAdded -= new DataGridViewRowsAddedEventHandler(OnRowsAdded);
                // Add the headings IF there has been no heading object
                if (dataGridViewSamples.Columns.Count == 0)
                {
                    for (int i = 0; i < dataGridViewSampleHeadings.Columns.Count; i++)
                    {
                        DataGridViewColumn col = dataGridViewSampleHeadings.Columns[i];
                        DataGridViewColumn colSample = (DataGridViewColumn)Activator.CreateInstance(col.GetType());

                        colSample.DefaultCellStyle.Alignment = col.DefaultCellStyle.Alignment;
                        colSample.DefaultCellStyle.Format = col.DefaultCellStyle.Format;
                        if (typeof(DataGridViewComboBoxColumn).IsInstanceOfType(col) == true)
                        {
                            ((DataGridViewComboBoxColumn)colSample).DisplayMember = ((DataGridViewComboBoxColumn)col).DisplayMember;
                            ((DataGridViewComboBoxColumn)colSample).ValueMember = ((DataGridViewComboBoxColumn)col).ValueMember;
                            ((DataGridViewComboBoxColumn)colSample).Items.AddRange(((DataGridViewComboBoxColumn)col).Items);
                        }
                        if (typeof(DataGridViewImageColumn).IsInstanceOfType(col) == true)
                            colSample.DefaultCellStyle = constImageStyle;

                        colSample.Visible = col.Visible;
                        colSample.ReadOnly = col.ReadOnly;
                        colSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                        colSample.FillWeight = col.FillWeight;
                        colSample.Name = col.Name;
                        colSample.Tag = col.Tag;
                        colSample.SortMode = DataGridViewColumnSortMode.NotSortable;
                        colSample.MinimumWidth = dataGridViewSampleHeadings.Columns[i].MinimumWidth;
                        colSample.Width = dataGridViewSampleHeadings.Columns[i].Width;

                        // Add to the sample grids
                        dataGridViewSamples.Columns.Add(colSample);
                    }
                }

                // Add empty rows?
                if (objSrc != null || arrValues != null)
                {
                    // With AllowUserToAddRows on, Rows.Add places the row before the new row.
                    int rowIndex = dataGridViewSamples.Rows.Add();
                    dataGridViewSamples.Rows[rowIndex].Tag = objSrc;

                    // Select if last
                    if (m_selectedSamples != null && m_selectedSamples.Contains(objSrc))
                    {
                        dataGridViewSamples.Rows[rowIndex].Selected = true;
                        m_selectedSamples.Remove(objSrc);
                    }
                    else
                        dataGridViewSamples.Rows[rowIndex].Selected = false;

                    // UpdateItem finds the row by its Tag, so the Tag must be set before this
                    // call.
                    UpdateItem(objSrc, arrValues, clr, foreColour);
                }

                this.OnColumnWidthChanged(dataGridViewSamples, null);
                OnSize(null, null);// Might have added a vertical scroll bar

                // The finally block still runs after this return, reattaching RowsAdded.
                return;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
            finally
            {
                dataGridViewSamples.RowsAdded += new DataGridViewRowsAddedEventHandler(OnRowsAdded);
            }
        }

        /// <summary>
        /// Uses the window background and black text.
        /// </summary>
        public void UpdateItem(object objSrc, object[] arrValues, string sTooltip)
        {
            UpdateItem(objSrc, arrValues, System.Drawing.SystemColors.Window, System.Drawing.Color.Black, sTooltip);
        }
        /// <summary>
        /// Updates the first grid row bound to objSrc, then sets its tooltip; errors are swallowed
        /// silently.
        /// </summary>
        public void UpdateItem(object objSrc, object[] arrValues, Color backColour, Color foreColour, string sTooltip)
        {
            try
            {
                // Add row to the grids
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    int j = 0;
                    // Rows are matched by reference equality with the Tag, since both operands are
                    // typed object.
                    for (; j < kvp.Key.Rows.Count && kvp.Key.Rows[j].Tag != objSrc; j++)
                    {
                    }

                    if (j < kvp.Key.Rows.Count)
                    {
                        UpdateItem(objSrc, arrValues, backColour, foreColour);
                        if (!String.IsNullOrEmpty(sTooltip))
                            kvp.Key.Rows[j].Cells[m_bLineNumbers == true ? 1 : 0].ToolTipText = sTooltip;

                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Don't complain if this isn't for me
            }
        }

        public void UpdateItem(Object objSrc, object[] arrValues)
        {
            UpdateItem(objSrc, arrValues, SystemColors.Window, Color.Black);
        }
        /// <summary>
        /// Writes arrValues into the first row bound to objSrc by reference, one value per field in
        /// m_Columns order, and sets the row colours and number. arrValues needs at least as many
        /// entries as there are fields; a shorter array throws and is traced. If no row matches,
        /// the object and every row Tag are traced.
        /// </summary>
        public void UpdateItem(Object objSrc, object[] arrValues, Color backColour, Color foreColour)
        {
            try
            {
                bool found = false;
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    int j = 0;
                    for (; j < kvp.Key.Rows.Count && kvp.Key.Rows[j].Tag != objSrc; j++)
                    {
                    }

                    if (j < kvp.Key.Rows.Count)
                    {
                        try
                        {
                            // Detached so the values written here are not validated or reported
                            // back as user edits.
                            kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                            kvp.Key.Rows[j].DefaultCellStyle.BackColor = backColour;
                            kvp.Key.Rows[j].DefaultCellStyle.ForeColor = foreColour;
                            // Do the col
                            int c = 0;
                            int i = 0;

                            if (m_bLineNumbers == true)
                            {
                                // Numbering here counts within this grid only.
                                kvp.Key.Rows[j].Cells[0].Value = j + 1;
                                kvp.Key.Rows[j].Cells[0].Tag = j + 1;
                                i++;
                            }
                            foreach (DisplayField df in m_Columns)
                            {
                                // c walks the values and i walks the grid columns; i is one ahead
                                // when line numbers are on.
                                UpdateCell(arrValues[c], df, kvp.Key.Rows[j].Cells[i]);
                                c++;
                                i++;
                            }
                            this.Invalidate(this.ClientRectangle, true);
                        }
                        finally
                        {
                            kvp.Key.CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
                        }
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    // For diagnosis, the missing object's text is traced with a SHA-256 hex digest
                    // of its UTF-8 bytes.
                    string id = objSrc.ToString();
                    string sid = String.Empty;
                    using (System.Security.Cryptography.SHA256Managed sha1 = new System.Security.Cryptography.SHA256Managed())
                    {
                        byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(id);
                        sid = BitConverter.ToString(sha1.ComputeHash(sourceBytes)).Replace("-", String.Empty);
                    }

                    Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("::9623::Sample not found [{0}] #{1}", id, sid);
                    int iTable = 0;
                    // Traces every row Tag of every grid with its table index, row index and
                    // digest, for comparison with the missing object; a row with a null Tag throws
                    // here and ends the listing.
                    foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                    {
                        for (int iPos = 0; iPos < kvp.Key.Rows.Count; iPos++)
                        {
                            id = kvp.Key.Rows[iPos].Tag.ToString();
                            sid = String.Empty;
                            using (System.Security.Cryptography.SHA256Managed sha1 = new System.Security.Cryptography.SHA256Managed())
                            {
                                byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(id);
                                sid = BitConverter.ToString(sha1.ComputeHash(sourceBytes)).Replace("-", String.Empty);
                            }

                            Norrato.TOFDS.TracerUtils.Tracer.InfoFormat("::9623::Table: {0} Row {1} Tag: [{2}] #{3}",
                                iTable, iPos, id, sid);
                        }

                        iTable++;
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Sets one field by row and field index; the row index is tried against each grid in turn,
        /// and only the first grid with more than _row rows is changed.
        /// </summary>
        public void UpdateCell(object _newValue, int _row, int _column)
        {
            try
            {
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    if (_row < kvp.Key.Rows.Count && _column < m_Columns.Count)
                    {
                        try
                        {
                            kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                            DisplayField df = m_Columns[_column];
                            // Shifts the field index by one when the numbering column is present.
                            DataGridViewCell cell = kvp.Key.Rows[_row].Cells[(LineNumbers == true ? _column + 1 : _column)];

                            // Check to see the cell type and adjust this column's display format so an image is shown for Link and check for true/false value
                            UpdateCell(_newValue, df, cell);

                            this.Invalidate(this.ClientRectangle, true);
                            break;
                        }
                        finally
                        {
                            kvp.Key.CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Set cell value according to the display field
        /// </summary>
        private static void UpdateCell(object _newValue, DisplayField df, DataGridViewCell cell)
        {
            try
            {
                // With no value the cell is blank: null for links, false for check boxes, empty
                // text otherwise.
                if (_newValue == null)
                {
                    if ((df.TypeCode & DisplayFieldType.Link) == DisplayFieldType.Link)
                        cell.Value = null;
                    else if ((df.TypeCode & DisplayFieldType.TrueOrFalse) == DisplayFieldType.TrueOrFalse)
                        cell.Value = false;
                    else
                        cell.Value = String.Empty;

                    cell.ReadOnly = true;
                    // Turn off the validation for values not visible
                    cell.Tag = null;
                }
                else
                {
                    // A value makes the cell editable unless its field is flagged ReadOnly.
                    cell.ReadOnly = (df.TypeCode & DisplayFieldType.ReadOnly) == DisplayFieldType.ReadOnly;
                    if ((df.TypeCode & DisplayFieldType.Link) == DisplayFieldType.Link)
                    {
                        // Builds a 60x26 thumbnail through the field's editor; the previous Bitmap
                        // is disposed, because the cell owns its image.
                        Image content = df.Editor.CreateThumbnail(df.Key, _newValue, new SizeF(60, 26));
                        if (cell.Value != null && typeof(Bitmap).IsInstanceOfType(cell.Value) == true)
                            ((Bitmap)cell.Value).Dispose();
                        cell.Value = content;
                    }
                    else if ((df.TypeCode & DisplayFieldType.TrueOrFalse) == DisplayFieldType.TrueOrFalse &&
                        typeof(bool).IsInstanceOfType(_newValue) == false)
                    {
                        bool bTrue;
                        // A value that is not a bool is parsed as text, case-insensitively, so
                        // "TRUE" gives true, and anything unparsable gives false.
                        if (bool.TryParse(_newValue.ToString(), out bTrue) == false)
                            bTrue = false;
                        cell.Value = bTrue;
                    }
                    else if ((df.TypeCode & DisplayFieldType.ValueList) == DisplayFieldType.ValueList)
                    {
                        DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)cell;
                        // match by text not by exact value
                        int i = 0;
                        // Matches an item by Equals or by identical text, so the int 3 matches an
                        // item whose value is "3".
                        for (; i < comboCell.Items.Count; i++)
                        {
                            object o = ((ListItemHolder)comboCell.Items[i]).Value;

                            if (o != null && (o.Equals(_newValue) == true ||
                                String.Compare(o.ToString(), _newValue.ToString()) == 0))
                                break;
                        }
                        // With no matching item the raw value is stored; the display error this
                        // can cause is cancelled by OnGridDataError.
                        if (i == comboCell.Items.Count)
                            cell.Value = _newValue;
                        else
                            comboCell.Value = comboCell.Items[i];
                    }
                    else if ((df.TypeCode & DisplayFieldType.TimeInterval) == DisplayFieldType.TimeInterval)
                    {
                        cell.Value = _newValue;
                    }
                    else if ((df.TypeCode & DisplayFieldType.Numeric) != 0 && _newValue != null)
                    {
                        double val;
                        // Text that does not parse as a number leaves the cell value unchanged,
                        // although the Tag below still takes the new text.
                        if (double.TryParse(_newValue.ToString(), out val) == true)
                            cell.Value = val;
                    }
                    else
                        cell.Value = _newValue;

                    cell.Tag = _newValue;
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Returns the cell values of the first row bound to objSrc as strings, leaving out the
        /// numbering column; null cells stay null, and the result is null when no row matches.
        /// </summary>
        public String[] ItemValues(object objSrc)
        {
            String[] arrString = null;

            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                int j = 0;
                for (; j < kvp.Key.Rows.Count && kvp.Key.Rows[j].Tag != objSrc; j++)
                {
                }

                if (j < kvp.Key.Rows.Count)
                {
                    arrString = new String[kvp.Key.ColumnCount - (m_bLineNumbers == true ? 1 : 0)];
                    for (int i = 0; i < arrString.Length; i++)
                    {
                        if (kvp.Key.Rows[j].Cells[i + (m_bLineNumbers == true ? 1 : 0)].Value != null)
                            arrString[i] = kvp.Key.Rows[j].Cells[i + (m_bLineNumbers == true ? 1 : 0)].Value.ToString();
                    }

                    break;
                }
            }

            return arrString;
        }

        /// <summary>
        /// Removes the grids from index iStart to the end, clearing their rows and disposing their
        /// containers, which also disposes the grids inside them.
        /// </summary>
        public void RemoveGrids(int iStart)
        {
            for (int i = iStart; i < m_sampleGrids.Count; i++)
            {
                KeyValuePair<DataGridView, Control> kvp = m_sampleGrids[i];

                // Remove the events
                kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                kvp.Key.RowsAdded -= new DataGridViewRowsAddedEventHandler(OnRowsAdded);
                kvp.Key.SelectionChanged -= new EventHandler(this.OnGridSelectionChanged);

                kvp.Key.Rows.Clear();
                Control ctrl = kvp.Value;
                panelSampleGrids.Controls.Remove(ctrl);
                ctrl.Dispose();
            }
            // The list is trimmed only after the loop, because the loop indexes into it.
            if (iStart < m_sampleGrids.Count)
                m_sampleGrids.RemoveRange(iStart, m_sampleGrids.Count - iStart);
        }

        /// <summary>
        /// Removes the row bound to objOld, compared by reference, from every grid that holds it,
        /// and renumbers the rows after it.
        /// </summary>
        public void RemoveItem(Object objOld)
        {
            try
            {
                // Make sure we don't lose the selected items
                m_selectedSamples = new List<object>();

                // Remove row of data from the grids
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    // Find the correct row and remove the sample
                    int i = 0;
                    for (; i < kvp.Key.Rows.Count && kvp.Key.Rows[i].Tag != objOld; i++)
                    {
                    }

                    if (i < kvp.Key.Rows.Count)
                    {
                        kvp.Key.Rows.RemoveAt(i);
                        if (m_bLineNumbers == true)
                        {
                            try
                            {
                                kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                                // Need to update all the remaining row numbers
                                for (int j = i; j < kvp.Key.Rows.Count; j++)
                                {
                                    kvp.Key.Rows[j].Cells[0].Value = j + 1;
                                    kvp.Key.Rows[j].Cells[0].Tag = j + 1;
                                }
                            }
                            finally
                            {
                                kvp.Key.CellValueChanged += new DataGridViewCellEventHandler(OnCellValueChanged);
                            }
                        }
                    }
                }
                // Fewer rows may remove the need for a scroll bar.
                OnSize(null, null);// Might have removed a vertical scroll bar
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Removes every grid. The objects in selected rows are recorded in m_selectedSamples, so
        /// AddItem can select them again when they are added back. Each grid's bar control and
        /// container are disposed, and the scroll bars are reset.
        /// </summary>
        public void RemoveAllItems()
        {
            // Marshals to the panel's thread and returns.
            if (panelSampleGrids.InvokeRequired == true)
            {
                panelSampleGrids.Invoke((MethodInvoker)delegate { this.RemoveAllItems(); });

                return;
            }

            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                try
                {
                    // Remove the events
                    kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                    kvp.Key.RowsAdded -= new DataGridViewRowsAddedEventHandler(OnRowsAdded);
                    kvp.Key.SelectionChanged -= new EventHandler(this.OnGridSelectionChanged);

                    // remove all grids
                    m_selectedSamples = new List<object>();
                    for (int i = 0; i < kvp.Key.Rows.Count; i++)
                    {
                        if (kvp.Key.Rows[i].Tag != null && kvp.Key.Rows[i].Selected == true)
                            m_selectedSamples.Add(kvp.Key.Rows[i].Tag);
                    }

                    // Remove from the datagrid
                    Control ctrl = kvp.Key;
                    // The grid is removed from its parent container, either a Panel or a
                    // DropDownPanel's inner panel.
                    ctrl.Parent.Controls.Remove(ctrl);
                    ctrl.Dispose();

                    // Dispose any controls added
                    if (typeof(GridKey).IsInstanceOfType(kvp.Value.Tag) == true)
                    {
                        GridKey gk = (GridKey)kvp.Value.Tag;
                        if (gk.BarControl != null)
                            gk.BarControl.Dispose();

                        // Clearing the Tag stops the GridKeys property from returning keys whose
                        // bar controls are disposed.
                        kvp.Value.Tag = null;
                    }

                    // Remove from the grid
                    ctrl = kvp.Value;
                    panelSampleGrids.Controls.Remove(ctrl);
                    ctrl.Dispose();
                }
                catch (Exception exc)
                {
                    TracerUtils.Tracer.Exception(exc);
                }
            }

            // Clear the list
            m_sampleGrids.Clear();


            // Turn off the vertical scroll bar
            vscrollSampleGrid.Visible = false;
            vscrollSampleGrid.Value = 0;
            hscrollSampleGrid.Visible = false;
            hscrollSampleGrid.Value = 0;
            OnSize(null, null);// Might have removed a vertical scroll bar
        }

        /// <summary>
        /// Like RemoveAllItems but keeps no selection and clears the rows first; it does not
        /// marshal, so it must be called on the UI thread.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                try
                {
                    // Remove the events
                    kvp.Key.CellValueChanged -= new DataGridViewCellEventHandler(OnCellValueChanged);
                    kvp.Key.RowsAdded -= new DataGridViewRowsAddedEventHandler(OnRowsAdded);
                    kvp.Key.SelectionChanged -= new EventHandler(this.OnGridSelectionChanged);

                    // remove all grids
                    m_selectedSamples = new List<object>();
                    kvp.Key.Rows.Clear();

                    // Remove from the datagrid
                    Control ctrl = kvp.Key;
                    ctrl.Parent.Controls.Remove(ctrl);
                    ctrl.Dispose();

                    // Dispose any controls added
                    if (typeof(GridKey).IsInstanceOfType(kvp.Value.Tag) == true)
                    {
                        GridKey gk = (GridKey)kvp.Value.Tag;
                        if (gk.BarControl != null)
                            gk.BarControl.Dispose();

                        kvp.Value.Tag = null;
                    }

                    // Remove from the grid
                    ctrl = kvp.Value;
                    panelSampleGrids.Controls.Remove(ctrl);
                    ctrl.Dispose();
                }
                catch (Exception exc)
                {
                    TracerUtils.Tracer.Exception(exc);
                }
            }

            // Clear the list
            m_sampleGrids.Clear();


            // Turn off the vertical scroll bar
            vscrollSampleGrid.Visible = false;
            vscrollSampleGrid.Value = 0;
            hscrollSampleGrid.Visible = false;
            hscrollSampleGrid.Value = 0;
            OnSize(null, null);// Might have removed a vertical scroll bar
        }
        #endregion Public Methods

        #region Overriden base control methods / protected methods

        /// <summary>
        /// Drags over the control outside any grid get the same effect rules as drags over a grid.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            try
            {
                this.OnGridCellDragEnter(null, drgevent);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Sets the drop effect, then lets the base class raise DragEnter.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            try
            {
                this.OnGridCellDragEnter(null, drgevent);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
            base.OnDragEnter(drgevent);
        }

        /// <summary>
        /// The effect is worked out afresh on every move, so pressing or releasing the right button
        /// during a drag changes it.
        /// </summary>
        protected void OnGridCellDragOver(object sender, DragEventArgs drgevent)
        {
            try
            {
                this.OnGridCellDragEnter(sender, drgevent);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Only the first format of the dragged data is checked. Containers can only be moved;
        /// contained objects can be moved, and also copied while the right mouse button, KeyState
        /// bit 2, is held.
        /// </summary>
        protected void OnGridCellDragEnter(object sender, DragEventArgs drgevent)
        {
            try
            {
                string[] formats = drgevent.Data.GetFormats();
                
                // Containers or Contained objects
                if (formats[0] == m_sObjContainerTypeName)
                    drgevent.Effect = DragDropEffects.Move;
                else if (formats[0] == m_sObjContainerObjTypeName)
                    drgevent.Effect = DragDropEffects.Move | ((drgevent.KeyState & 2) > 0 ? DragDropEffects.Copy : DragDropEffects.None);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// On a drop, performs the single allowed action at once, or asks whether to copy or move
        /// when both are allowed. A left-button drag from this control allows only Move, so it
        /// moves at once; a right-button drag allows both.
        /// </summary>
        protected void OnGridCellDragDrop(object sender, DragEventArgs drgevent)
        {
            try
            {
                string[] formats = drgevent.Data.GetFormats();

                if (formats[0] == m_sObjContainerTypeName || formats[0] == m_sObjContainerObjTypeName)
                {
                    // Keeps only the Copy (1) and Move (2) bits of the allowed effects.
                    int iEffects = (int)drgevent.AllowedEffect & 3;

                    if (iEffects > 0)
                    {
                        // A temporary MenuItem carries the grid and drop args in its Tag, so the
                        // copy and move handlers work from both the menu and this direct call.
                        MenuItem mi = new MenuItem("Placeholder");
                        mi.Tag = new KeyValuePair<DataGridView, DragEventArgs>((DataGridView)sender, drgevent);
                        // Try to automate
                        if (drgevent.AllowedEffect == DragDropEffects.Copy)
                            OnGridCellDDContextMenuCopy(mi, null);
                        else if (drgevent.AllowedEffect == DragDropEffects.Move)
                            OnGridCellDDContextMenuMove(mi, null);
                        else
                        {
                            // Display the context menu, so the user can decide whether to copy, move or cancel
                            ContextMenu ctxMenu = new ContextMenu();
 
                            MenuItem ctxItem = new MenuItem("Copy here");
                            ctxItem.Tag = mi.Tag;
                            ctxItem.Click += new EventHandler(OnGridCellDDContextMenuCopy);
                            if ((drgevent.AllowedEffect & DragDropEffects.Copy) == 0)
                                ctxItem.Enabled = false;
                            ctxMenu.MenuItems.Add(ctxItem);

                            ctxItem = new MenuItem("Move here");
                            ctxItem.Tag = mi.Tag;
                            ctxItem.Click += new EventHandler(OnGridCellDDContextMenuMove);
                            if ((drgevent.AllowedEffect & DragDropEffects.Move) == 0)
                                ctxItem.Enabled = false;
                            ctxMenu.MenuItems.Add(ctxItem);

                            ctxItem = new MenuItem("-");
                            ctxMenu.MenuItems.Add(ctxItem);

                            ctxItem = new MenuItem("Cancel");
                            ctxMenu.MenuItems.Add(ctxItem);

                            // The menu opens at the drop point turned into client coordinates; its
                            // items are not passed through Localization.
                            ctxMenu.Show(this, this.PointToClient(new Point(drgevent.X, drgevent.Y)));
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Starts a drag of the objects bound to the selected rows; a right-button drag also allows
        /// Copy.
        /// </summary>
        private void OnStartDragDrop(MouseButtons mb)
        {
            try
            {
                if (mb == MouseButtons.Right || mb == MouseButtons.Left)
                {
                    for (int i = 0; i < m_sampleGrids.Count; i++)
                    {
                        KeyValuePair<DataGridView, Control> kvp = m_sampleGrids[i];
                        List<int> lisRows = new List<int>();
                        // Row indices are gathered without repeats from the selected cells,
                        // leaving out rows that have no object.
                        foreach (DataGridViewCell dgvCell in kvp.Key.SelectedCells)
                        {
                            if (kvp.Key.Rows[dgvCell.RowIndex].Tag != null && lisRows.Contains(dgvCell.RowIndex) == false)
                                lisRows.Add(dgvCell.RowIndex);
                        }

                        if (lisRows.Count > 0)
                        {
                            // Order the row indices
                            lisRows.Sort();

                            // transfer tag values as objects
                            object[] tagObjects = new object[lisRows.Count];
                            for (int iRow = 0; iRow < lisRows.Count; iRow++)
                            {
                                tagObjects[iRow] = kvp.Key.Rows[lisRows[iRow]].Tag;
                            }

                            if (PreProcessObjectList != null)
                                tagObjects = PreProcessObjectList.Invoke(tagObjects);

                            // DoDragDrop blocks until the drag ends; each grid that has a
                            // selection starts its own drag in turn.
                            this.DoDragDrop(tagObjects, DragDropEffects.Move | (mb == MouseButtons.Right ? DragDropEffects.Copy : DragDropEffects.None));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Works out which row lies under the drop point and raises the matching copy event with
        /// that row's object as the target.
        /// </summary>
        private void OnGridCellDDContextMenuCopy(object sender, EventArgs args)
        {
            try
            {
                DataGridView dataGridViewSamples = ((KeyValuePair<DataGridView, DragEventArgs>)((MenuItem)sender).Tag).Key;
                DragEventArgs e = ((KeyValuePair<DataGridView, DragEventArgs>)((MenuItem)sender).Tag).Value;

                Point clientPoint = dataGridViewSamples.PointToClient(new Point(e.X, e.Y));
                int iY;

                // Starts from the column header height, then skips to the first displayed row and
                // adds row heights until the drop Y is passed.
                iY = dataGridViewSamples.ColumnHeadersHeight;
                int iRow = 0;
                // Get the first displayed row
                for (; iRow < dataGridViewSamples.Rows.Count && !dataGridViewSamples.Rows[iRow].Displayed; ++iRow)
                { }

                // Calculate the row depending on the Y
                for (; iRow < dataGridViewSamples.Rows.Count && clientPoint.Y > iY; iY += dataGridViewSamples.Rows[iRow++].Height)
                { }

                // Clip the rows to be within range
                if (iRow >= dataGridViewSamples.Rows.Count)
                    iRow = dataGridViewSamples.Rows.Count - 1;

                string[] formats = e.Data.GetFormats();

                // The first format decides which copy event is raised; the dropped array is passed
                // unchanged.
                if (formats[0] == m_sObjContainerTypeName)
                {
                    if (CopyContainers != null)
                        CopyContainers(this, new ContainerEventArgs(iRow < dataGridViewSamples.Rows.Count ? dataGridViewSamples.Rows[iRow].Tag : null, true, (object[])e.Data.GetData(formats[0])));
                }
                else if (formats[0] == m_sObjContainerObjTypeName)
                {
                    if (CopyContainedObjects != null)
                        CopyContainedObjects(this, new ContainerEventArgs(iRow < dataGridViewSamples.Rows.Count ? dataGridViewSamples.Rows[iRow].Tag : null, true, (object[])e.Data.GetData(formats[0])));
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Works like the copy handler but raises the move events.
        /// </summary>
        private void OnGridCellDDContextMenuMove(object sender, EventArgs args)
        {
            try
            {
                DataGridView dataGridViewSamples = ((KeyValuePair<DataGridView, DragEventArgs>)((MenuItem)sender).Tag).Key;
                DragEventArgs e = ((KeyValuePair<DataGridView, DragEventArgs>)((MenuItem)sender).Tag).Value;

                Point clientPoint = dataGridViewSamples.PointToClient(new Point(e.X, e.Y));
                int iY;

                iY = dataGridViewSamples.ColumnHeadersHeight;
                int iRow = 0;
                // Get the first displayed row
                for (; iRow < dataGridViewSamples.Rows.Count && !dataGridViewSamples.Rows[iRow].Displayed; ++iRow)
                { }

                // Calculate the row depending on the Y
                for (; iRow < dataGridViewSamples.Rows.Count && clientPoint.Y > iY; iY += dataGridViewSamples.Rows[iRow++].Height)
                { }

                // Clip the rows to be within range
                if (iRow >= dataGridViewSamples.Rows.Count)
                    iRow = dataGridViewSamples.Rows.Count - 1;

                string[] formats = e.Data.GetFormats();
                if (formats[0] == m_sObjContainerTypeName)
                {
                    if (MoveContainers != null)
                        MoveContainers(this, new ContainerEventArgs(dataGridViewSamples.Rows[iRow].Tag, true, (object[])e.Data.GetData(formats[0])));
                }
                else if (formats[0] == m_sObjContainerObjTypeName)
                {
                    if (MoveContainedObjects != null)
                        MoveContainedObjects(this, new ContainerEventArgs(dataGridViewSamples.Rows[iRow].Tag, true, (object[])e.Data.GetData(formats[0])));
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Runs a registered extra menu entry for the selected row objects; the clicked point's X
        /// is the column and its Y is the row.
        /// </summary>
        protected void OnGridCellRMBAdditionalMethod(object sender, EventArgs e)
        {
            try
            {
                KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                DataGridView dataGridViewSamples = kvp.Key;
                Point clientPoint = kvp.Value;

                List<int> lisRows = new List<int>();
                foreach (DataGridViewCell dgvCell in dataGridViewSamples.SelectedCells)
                {
                    if (dataGridViewSamples.Rows[dgvCell.RowIndex].Tag != null && lisRows.Contains(dgvCell.RowIndex) == false)
                        lisRows.Add(dgvCell.RowIndex);
                }

                // Nothing runs unless at least one selected row has an object.
                if (lisRows.Count > 0)
                {
                    // Order the row indices
                    lisRows.Sort();

                    // transfer tag values as objects
                    object[] tagObjects = new object[lisRows.Count];
                    for (int iRow = 0; iRow < lisRows.Count; iRow++)
                    {
                        tagObjects[iRow] = dataGridViewSamples.Rows[lisRows[iRow]].Tag;
                    }

                    // Find the right one to fire
                    foreach (AdditionalContextMenuItem amenu in m_listAdditionalMenuItems)
                    {
                        // Finds the entry whose name equals the clicked item's text.
                        if (amenu.sName == ((MenuItem)sender).Text)
                        {
                            // The key is the entry name plus "::" and the clicked cell's text, or
                            // "::0" for an empty cell.
                            if (dataGridViewSamples.Rows[clientPoint.Y].Cells[clientPoint.X].Value == null)
                                amenu.evtHandler(this, new ContainedObjectEventArgs(dataGridViewSamples.Rows[clientPoint.Y].Tag,
                                    clientPoint.X - (m_bLineNumbers == true ? 1 : 0), new KeyValuePair<string, object>(
                                    amenu.sName + "::0", amenu.objAdditional), tagObjects,
                                    dataGridViewSampleHeadings.Columns[clientPoint.X].HeaderText));
                            else
                                amenu.evtHandler(this, new ContainedObjectEventArgs(dataGridViewSamples.Rows[clientPoint.Y].Tag,
                                    clientPoint.X - (m_bLineNumbers == true ? 1 : 0),
                                    new KeyValuePair<string, object>(amenu.sName + "::" + dataGridViewSamples.Rows[clientPoint.Y].Cells[clientPoint.X].Value.ToString(),
                                        amenu.objAdditional), tagObjects, dataGridViewSampleHeadings.Columns[clientPoint.X].HeaderText));
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Copies first, then raises the delete event; the rows go only when the host removes them.
        /// </summary>
        protected void OnGridCellRMBMenuCut(object sender, EventArgs e)
        {
            try
            {
                this.OnGridCellRMBMenuCopy(sender, e);
                this.OnGridCellRMBMenuDelete(sender, e);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Puts the selected row objects on the clipboard in three forms: the objects under the
        /// contained-object format, RTF when the objects' type has a ToRTFString method, and
        /// tab-separated text with a header line.
        /// </summary>
        protected void OnGridCellRMBMenuCopy(object sender, EventArgs e)
        {
            try
            {
                KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                DataGridView dataGridViewSamples = kvp.Key;
                Point clientPoint = kvp.Value;

                DataGridView _samples = dataGridViewSamples;
                List<int> lisRows = new List<int>();
                foreach (DataGridViewCell dgvCell in _samples.SelectedCells)
                {
                    if (_samples.Rows[dgvCell.RowIndex].Tag != null && lisRows.Contains(dgvCell.RowIndex) == false)
                        lisRows.Add(dgvCell.RowIndex);
                }

                if (lisRows.Count > 0)
                {
                    // Order the row indices
                    lisRows.Sort();

                    // transfer tag values as objects
                    object[] tagObjects = new object[lisRows.Count];
                    for (int iRow = 0; iRow < lisRows.Count; iRow++)
                    {
                        tagObjects[iRow] = dataGridViewSamples.Rows[lisRows[iRow]].Tag;
                    }

                    // copy the real object into the clipboard
                    Norrato.TOFDS.GlobalObject.NativeClipboard.Empty();
                    Norrato.TOFDS.GlobalObject.NativeClipboard.SetData(m_sObjContainerObjTypeName, tagObjects);

                    // The RTF method is looked up through reflection on the first object's type
                    // and used for every object.
                    MethodInfo mi = tagObjects[0].GetType().GetMethod("ToRTFString");
                    if (mi != null)
                    {
                        String sRTF = (String)mi.Invoke(tagObjects[0], null);
                        for (int iRow = 1; iRow < tagObjects.Length; iRow++)
                        {
                            // Drops the accumulated text's final '}' and appends each later
                            // object's RTF from just after its second-to-last '}'.
                            sRTF = sRTF.Substring(0, sRTF.LastIndexOf('}'));
                            String sAppend = (String)mi.Invoke(tagObjects[iRow], null);
                            sRTF += sAppend.Substring(sAppend.LastIndexOf('}', sAppend.LastIndexOf('}') - 1) + 1);
                        }
                        Norrato.TOFDS.GlobalObject.NativeClipboard.SetData(DataFormats.Rtf, sRTF);
                    }

                    // put some text to the clipboard
                    string text = "";
                    // The text has one line of visible headers, then one line per selected row,
                    // tab-separated and ending in CRLF with trailing whitespace trimmed.
                    for (int col = 0; col < _samples.Columns.Count; col++)
                    {
                        if (_samples.Columns[col].Visible == true)
                            text += _samples.Columns[col].HeaderText + "\t";
                    }
                    text = text.TrimEnd() + "\r\n";
                    for (int iRow = 0; iRow < lisRows.Count; iRow++)
                    {
                        for (int col = 0; col < _samples.Columns.Count; col++)
                        {
                            if (_samples.Columns[col].Visible == true)
                                text += (_samples.Rows[lisRows[iRow]].Cells[col].Value != null ? _samples.Rows[lisRows[iRow]].Cells[col].Value.ToString() : String.Empty) + "\t";
                        }
                        text = text.TrimEnd() + "\r\n";
                    }

                    Norrato.TOFDS.GlobalObject.NativeClipboard.SetData(DataFormats.UnicodeText, text);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        protected void OnGridCellRMBMenuPaste(object sender, EventArgs e)
        {
            try
            {
                PasteCells(sender, false);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        protected void OnGridCellRMBMenuInsertCopiedCells(object sender, EventArgs e)
        {
            try
            {
                PasteCells(sender, true);
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Pastes clipboard contents at the clicked row by raising a copy event; Insert Copied
        /// Cells targets the row below. Contained objects are checked first, then containers, then
        /// plain text.
        /// </summary>
        private void PasteCells(object sender, bool InsertPastedCells)
        {
            KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
            DataGridView dataGridViewSamples = kvp.Key;
            Point clientPoint = kvp.Value;

            if (InsertPastedCells == true)
                clientPoint.Y++;

            // The target object is null when the target row is past the end.
            object obj = clientPoint.Y < dataGridViewSamples.Rows.Count ? dataGridViewSamples.Rows[clientPoint.Y].Tag : null;

            if (Clipboard.ContainsData(m_sObjContainerObjTypeName) == true)
            {
                object arrObjs = Clipboard.GetData(m_sObjContainerObjTypeName);
                BinaryFormatter _formatter = new BinaryFormatter();
                // Data in a custom clipboard format arrives as a MemoryStream and is turned back
                // into the object array with BinaryFormatter.
                arrObjs = _formatter.Deserialize((MemoryStream)arrObjs);

                if (CopyContainedObjects != null)
                    CopyContainedObjects(this, new ContainerEventArgs(obj, InsertPastedCells, (object[])arrObjs));
            }
            else if (Clipboard.ContainsData(m_sObjContainerTypeName) == true)
            {
                object arrObjs = Clipboard.GetData(m_sObjContainerTypeName);
                BinaryFormatter _formatter = new BinaryFormatter();
                arrObjs = _formatter.Deserialize((MemoryStream)arrObjs);

                if (CopyContainers != null)
                    CopyContainers(this, new ContainerEventArgs(obj, InsertPastedCells, (object[])arrObjs));
            }
            else if (Clipboard.ContainsData(System.Windows.Forms.DataFormats.UnicodeText) == true)
            {
                object arrObjs = Clipboard.GetData(System.Windows.Forms.DataFormats.UnicodeText);
                string[] separator = new string[] { "\r\n" };
                // Text is split into non-empty lines, each passed as one row string.
                string[] rows = (arrObjs as string).Split(separator, StringSplitOptions.RemoveEmptyEntries);

                if (CopyContainedObjects != null)
                {
                    // Offset coord for "Line Numbers"
                    ContainerEventArgs cea = new ContainerEventArgs(obj, InsertPastedCells, (object[])rows);

                    cea.GridCoord = clientPoint;
                    // The column coordinate drops the numbering column, so it means a field index.
                    if (LineNumbers == true && cea.GridCoord.X > 0)
                        cea.GridCoord.X--;
                    // Marks the data as coming from outside the control.
                    cea.ExternalSource = true;

                    CopyContainedObjects(this, cea);
                }
            }
        }

        /// <summary>
        /// Collects the distinct objects of the selected rows, compared with Contains, and asks the
        /// host to remove them.
        /// </summary>
        protected void OnGridCellRMBMenuDelete(object sender, EventArgs e)
        {
            try
            {
                KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                DataGridView dataGridViewSamples = kvp.Key;
                Point clientPoint = kvp.Value;

                List<object> lisRows = new List<object>();
                foreach (DataGridViewCell dgvCell in dataGridViewSamples.SelectedCells)
                {
                    if (dataGridViewSamples.Rows[dgvCell.RowIndex].Tag != null && lisRows.Contains(dataGridViewSamples.Rows[dgvCell.RowIndex].Tag) == false)
                        lisRows.Add(dataGridViewSamples.Rows[dgvCell.RowIndex].Tag);
                }

                if (lisRows.Count > 0 && RemoveContainedObjects != null)
                {
                    RemoveContainedObjects(this, new ContainerEventArgs(null, true, lisRows.ToArray()));
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }


        /// <summary>
        /// Asks the host to create an object at the clicked row; nothing happens when CreateRow is
        /// null.
        /// </summary>
        protected void OnGridCellRMBMenuInsertBefore(object sender, EventArgs e)
        {
            try
            {
                KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                DataGridView dataGridViewSamples = kvp.Key;
                Point clientPoint = kvp.Value;

                if (CreateRow != null)
                    CreateRow(this, new CreateRowEventArgs(clientPoint.Y, dataGridViewSamples));
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Selects every row except the last, which is the new row.
        /// </summary>
        private void OnGridCellRMBMenuSelectAll(object sender, EventArgs e)
        {
            try
            {
                KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                DataGridView dataGridViewSamples = kvp.Key;
                Point clientPoint = kvp.Value;

                for (int i = 0; i < dataGridViewSamples.RowCount - 1; i++)
                    dataGridViewSamples.Rows[i].Selected = true;
                if (dataGridViewSamples.RowCount > 0)
                  dataGridViewSamples.Rows[dataGridViewSamples.RowCount - 1].Selected = false;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Selects the rows from the top down to the clicked row, and clears the rest.
        /// </summary>
        private void OnGridCellRMBMenuSelectToFirst(object sender, EventArgs e)
        {
            try
            {
                MenuItem menuItem = (MenuItem)sender;
                if (menuItem != null &&
                    typeof(KeyValuePair<DataGridView, Point>).IsInstanceOfType(menuItem.Tag) == true)
                {
                    KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                    DataGridView dataGridViewSamples = kvp.Key;
                    Point clientPoint = kvp.Value;

                    dataGridViewSamples.SuspendLayout();
                    for (int i = 0; i < dataGridViewSamples.RowCount - 1; i++)
                        dataGridViewSamples.Rows[i].Selected = (i <= clientPoint.Y); 
                        
                    if (dataGridViewSamples.RowCount > 0)
                        dataGridViewSamples.Rows[dataGridViewSamples.RowCount - 1].Selected = false;
                    dataGridViewSamples.ResumeLayout(true);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Selects the clicked row and every row below it, except the new row.
        /// </summary>
        private void OnGridCellRMBMenuSelectToLast(object sender, EventArgs e)
        {
            try
            {
                MenuItem menuItem = (MenuItem)sender;
                if (menuItem != null &&
                    typeof(KeyValuePair<DataGridView, Point>).IsInstanceOfType(menuItem.Tag) == true)
                {
                    KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                    DataGridView dataGridViewSamples = kvp.Key;
                    Point clientPoint = kvp.Value;

                    dataGridViewSamples.SuspendLayout();
                    for (int i = 0; i < dataGridViewSamples.RowCount; i++)
                        dataGridViewSamples.Rows[i].Selected = (i >= clientPoint.Y); 
                        
                    if (dataGridViewSamples.RowCount > 0)
                        dataGridViewSamples.Rows[dataGridViewSamples.RowCount - 1].Selected = false;
                    dataGridViewSamples.ResumeLayout(true);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Selects the rows whose value in the clicked column equals the clicked value, by
        /// reference or by identical text.
        /// </summary>
        private void OnGridCellRMBMenuSelectAllMatches(object sender, EventArgs e)
        {
            try
            {
                MenuItem menuItem = (MenuItem)sender;
                if (menuItem != null &&
                    typeof(KeyValuePair<DataGridView, Point>).IsInstanceOfType(menuItem.Tag) == true)
                {
                    KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                    DataGridView dataGridViewSamples = kvp.Key;
                    Point clientPoint = kvp.Value;

                    object selVal = dataGridViewSamples.Rows[clientPoint.Y].Cells[clientPoint.X].Value;

                    dataGridViewSamples.SuspendLayout();
                    for (int i = 0; i < dataGridViewSamples.RowCount; i++)
                    {
                        object curVal = dataGridViewSamples.Rows[i].Cells[clientPoint.X].Value;
                        dataGridViewSamples.Rows[i].Selected = (curVal == selVal || (curVal != null && selVal != null && curVal.ToString() == selVal.ToString()));
                    }

                    if (dataGridViewSamples.RowCount > 0)
                        dataGridViewSamples.Rows[dataGridViewSamples.RowCount - 1].Selected = false;
                    dataGridViewSamples.ResumeLayout(true);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Selects the rows whose value in the clicked column differs from the clicked value, the
        /// opposite of the matches rule.
        /// </summary>
        private void OnGridCellRMBMenuSelectAllMismatches(object sender, EventArgs e)
        {
            try
            {
                MenuItem menuItem = (MenuItem)sender;
                if (menuItem != null &&
                    typeof(KeyValuePair<DataGridView, Point>).IsInstanceOfType(menuItem.Tag) == true)
                {
                    KeyValuePair<DataGridView, Point> kvp = (KeyValuePair<DataGridView, Point>)((MenuItem)sender).Tag;
                    DataGridView dataGridViewSamples = kvp.Key;
                    Point clientPoint = kvp.Value;

                    object selVal = dataGridViewSamples.Rows[clientPoint.Y].Cells[clientPoint.X].Value;

                    dataGridViewSamples.SuspendLayout();
                    for (int i = 0; i < dataGridViewSamples.RowCount; i++)
                    {
                        object curVal = dataGridViewSamples.Rows[i].Cells[clientPoint.X].Value;
                        dataGridViewSamples.Rows[i].Selected = (curVal != selVal && (curVal == null || selVal == null || curVal.ToString() != selVal.ToString()));
                    }

                    if (dataGridViewSamples.RowCount > 0)
                        dataGridViewSamples.Rows[dataGridViewSamples.RowCount - 1].Selected = false;
                    dataGridViewSamples.ResumeLayout(true);
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Records the press position for drag detection and prepares the selection. Any button
        /// other than right switches every grid to row selection and enables filling. A right click
        /// keeps the row selection while moving the current cell. A left click makes the column the
        /// selected column.
        /// </summary>
        protected void OnGridCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                DataGridView dataGridViewSamples = (DataGridView)sender;

                if (e.RowIndex >= 0 && e.RowIndex < dataGridViewSamples.RowCount)
                {
                    if (e.Button != MouseButtons.Right)
                    {
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                            kvp.Key.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                        m_rowcolToolStrip.FillEnabled = true;
                    }

                    // Trap these clicks to look for drag-drop events
                    int iY = (dataGridViewSamples.Rows[e.RowIndex].Height) * e.RowIndex + e.Y;
                    m_iLastX = e.X;
                    m_iLastY = iY;
                    m_bCancelDragDrop = false;

                    if (e.Button == MouseButtons.Right)
                    {
                        if (dataGridViewSamples.SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                        {
                            // We'll maintain the selection on the right click for both rows and single cells for full rows.  Putting away
                            // the row selection immediately wipes the row selection from the other grids because they are
                            // on the same data source as this one.
                            dataGridViewSamples.SuspendLayout();
                            List<int> lisSelRows = new List<int>();
                            foreach (DataGridViewRow dgvRow in dataGridViewSamples.SelectedRows)
                            {
                                lisSelRows.Add(dgvRow.Index);
                            }
                            // Move the cursor to this clicked position
                            dataGridViewSamples.CurrentCell = dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex];

                            foreach (int iRow in lisSelRows)
                                dataGridViewSamples.Rows[iRow].Selected = true;
                            dataGridViewSamples.ResumeLayout();

                            this.Refresh();
                        }
                        else
                            dataGridViewSamples.CurrentCell = dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex];


                        // The control is redrawn only when the highlighted column changes.
                        if (m_iSelectedColumn != e.ColumnIndex)
                        {
                            m_iSelectedColumn = e.ColumnIndex;
                            this.Refresh();
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        // Force amendment to the selected column
                        m_iSelectedColumn = e.ColumnIndex;

                        // In the case of multi-select we don't want to de-select onMouseDown as this stops the
                        // user multi-selecting and dragging them around in one operation.
                        if (ModifierKeys == Keys.None)
                        {
                            foreach(KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                            {
                                for (int ind = 0; ind < kvp.Key.Rows.Count; ind++)
                                    kvp.Key.Rows[ind].Selected = false;
                            }
                        } 
                        else if (dataGridViewSamples.CurrentCell.ColumnIndex != e.ColumnIndex)
                        {
                            foreach(KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                            {
                                for (int ind = 0; ind < kvp.Key.Rows.Count; ind++)
                                    if (kvp.Key.Rows[ind].Selected)
                                        kvp.Key.Rows[ind].Selected = !(kvp.Key.Rows[ind].Selected = false);
                            }
                        }
                        
                        
                        // A plain click on a drop-down cell starts editing at once, so the list
                        // opens on the first click.
                        if (Control.ModifierKeys == Keys.None && 
                            typeof(DataGridViewComboBoxColumn).IsInstanceOfType(dataGridViewSamples.Columns[e.ColumnIndex]) == true && e.RowIndex >= 0)
                        {
                            dataGridViewSamples.CurrentCell = dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex];
                            dataGridViewSamples.BeginEdit(false);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// Handles a click on a field heading by selecting columns in every grid and disabling
        /// fill. Shift selects a range from the last selected column, so 2 then 5 selects 2 to 5.
        /// Ctrl toggles the clicked column. A plain click selects only that column.
        /// </summary>
        private void OnSampleHeadingSelected(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Heading column indices match grid column indices, so this index serves for all
                // grids.
                m_iSelectedColumn = e.ColumnIndex;

                switch (ModifierKeys)
                {
                    case Keys.Shift:
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            int iSelColInd = -1;

                            if (kvp.Key.SelectedColumns.Count > 0)
                                iSelColInd = kvp.Key.SelectedColumns[kvp.Key.SelectedColumns.Count - 1].Index;
                            else
                                iSelColInd = e.ColumnIndex;

                            int iMinValue = Math.Min(e.ColumnIndex, iSelColInd);
                            int iMaxValue = Math.Max(e.ColumnIndex, iSelColInd);
                            kvp.Key.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
                            for (int i = 0; i < kvp.Key.Columns.Count; i++)
                                kvp.Key.Columns[i].Selected = (i < iMinValue) || (i > iMaxValue) ? false : true;
                        }
                        break;
                    case Keys.Control:
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            List<int> lisSel = new List<int>();
                            for (int i = 0; i < kvp.Key.SelectedColumns.Count; i++)
                                lisSel.Add(kvp.Key.SelectedColumns[i].Index);

                            // The clicked column is taken out of the kept list, and turned on
                            // below only if it was off before, which toggles it.
                            lisSel.Remove(e.ColumnIndex);

                            int iInvert = -1;
                            if (e.ColumnIndex < kvp.Key.Columns.Count && kvp.Key.Columns[e.ColumnIndex].Selected == false)
                                iInvert = e.ColumnIndex;

                            kvp.Key.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
                            for (int i = 0; i < kvp.Key.Columns.Count; i++)
                                kvp.Key.Columns[i].Selected = false;

                            if (iInvert >= 0)
                                kvp.Key.Columns[iInvert].Selected = true;

                            foreach (int i in lisSel)
                                kvp.Key.Columns[i].Selected = true;
                        }
                        break;
                    case Keys.None:
                        foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                        {
                            kvp.Key.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
                            for (int i = 0; i < kvp.Key.Columns.Count; i++)
                                kvp.Key.Columns[i].Selected = false;
                            kvp.Key.Columns[e.ColumnIndex].Selected = true;
                        }
                        break;
                }

                // Fill is disabled whenever columns are selected from the headings.
                m_rowcolToolStrip.FillEnabled = false;

            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// On a right click that barely moved, at most 10 pixels across and 2 down, selects the row
        /// if needed and builds and shows the context menu. Each item's Tag holds the grid and the
        /// (column, row) point that the handlers read.
        /// </summary>
        protected void OnGridCellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (e.Button != MouseButtons.None)
                {
                    DataGridView dataGridViewSamples = (DataGridView)sender;
                    if (e.RowIndex >= 0 && e.RowIndex < dataGridViewSamples.RowCount)
                    {
                        int iY = (dataGridViewSamples.Rows[e.RowIndex].Height) * e.RowIndex + e.Y;
                        if ((Math.Abs(e.X - m_iLastX) <= 10 && Math.Abs(iY - m_iLastY) <= 2) && e.Button == MouseButtons.Right && e.RowIndex >= 0)
                        {
                            // only select row if we are selecting only one row
                            if (dataGridViewSamples.Rows[e.RowIndex].Selected == false)
                            {
                                for (int i = 0; i < dataGridViewSamples.Rows.Count; i++)
                                {
                                    if (dataGridViewSamples.Rows[i].Selected == true)
                                        dataGridViewSamples.Rows[i].Selected = false;
                                }
                                dataGridViewSamples.Rows[e.RowIndex].Selected = true;
                            }
                            KeyValuePair<DataGridView, Point> kvp = new KeyValuePair<DataGridView,Point>(dataGridViewSamples, new Point(e.ColumnIndex, e.RowIndex));
                            // Open menu
                            ContextMenu ctxMenu = new ContextMenu();
                            // Additional context menu items
                            foreach (AdditionalContextMenuItem amenu in m_listAdditionalMenuItems)
                            {
                                // Show "Additional context menu items" even if read only however some menu items (delete, cut etc.) should not be shown
                                if (dataGridViewSamples.ReadOnly == true && amenu.bHideWhenReadOnly == true)
                                    continue;

                                // Check my columns - if not to display for adjacent columns
                                if (amenu.arrCols != null && amenu.arrCols.Count > 0)
                                {
                                    if (!amenu.arrCols.Contains(e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0)))
                                        continue;
                                }
                                MenuItem ctxAdditionalItem = new MenuItem(amenu.sName);
                                ctxAdditionalItem.Click += new EventHandler(OnGridCellRMBAdditionalMethod);
                                ctxAdditionalItem.Tag = kvp;
                                ctxMenu.MenuItems.Add(ctxAdditionalItem);
                            }

                            if (ctxMenu.MenuItems.Count > 0)
                                ctxMenu.MenuItems.Add(new MenuItem("-"));

                            MenuItem ctxMenuSel = new MenuItem("Select");
                            ctxMenuSel.Name = "MenuSelect";
                            ctxMenu.MenuItems.Add(ctxMenuSel);

                            MenuItem ctxMenuSelAll = new MenuItem("All");
                            ctxMenuSelAll.Click += new EventHandler(OnGridCellRMBMenuSelectAll);
                            ctxMenuSelAll.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.RowCount > 0;
                            ctxMenuSelAll.Name = "MenuSelectAll";
                            ctxMenuSelAll.Tag = kvp;
                            ctxMenuSel.MenuItems.Add(ctxMenuSelAll);

                            ctxMenuSelAll = new MenuItem("All to first");
                            ctxMenuSelAll.Click += new EventHandler(OnGridCellRMBMenuSelectToFirst);
                            ctxMenuSelAll.Enabled = !dataGridViewSamples.ReadOnly && 
                                dataGridViewSamples.RowCount > 0 && kvp.Value.Y > 0;
                            ctxMenuSelAll.Name = "MenuSelectAllToFirst";
                            ctxMenuSelAll.Tag = kvp;
                            ctxMenuSel.MenuItems.Add(ctxMenuSelAll);

                            ctxMenuSelAll = new MenuItem("All to last");
                            ctxMenuSelAll.Click += new EventHandler(OnGridCellRMBMenuSelectToLast);
                            ctxMenuSelAll.Enabled = !dataGridViewSamples.ReadOnly && 
                                dataGridViewSamples.RowCount > 0 && kvp.Value.Y < dataGridViewSamples.RowCount - 2;
                            ctxMenuSelAll.Name = "MenuSelectAllToLast";
                            ctxMenuSelAll.Tag = kvp;
                            ctxMenuSel.MenuItems.Add(ctxMenuSelAll);

                            ctxMenuSelAll = new MenuItem("All matches");
                            ctxMenuSelAll.Click += new EventHandler(OnGridCellRMBMenuSelectAllMatches);
                            ctxMenuSelAll.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.RowCount > 0;
                            ctxMenuSelAll.Name = "MenuSelectAllMatches";
                            ctxMenuSelAll.Tag = kvp;
                            ctxMenuSel.MenuItems.Add(ctxMenuSelAll);

                            ctxMenuSelAll = new MenuItem("All mis-matches");
                            ctxMenuSelAll.Click += new EventHandler(OnGridCellRMBMenuSelectAllMismatches);
                            ctxMenuSelAll.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.RowCount > 0;
                            ctxMenuSelAll.Name = "MenuSelectAllMisMatches";
                            ctxMenuSelAll.Tag = kvp;
                            ctxMenuSel.MenuItems.Add(ctxMenuSelAll);


                            // Load up standard menu items
                            MenuItem ctxMenuCut = new MenuItem("Cut");
                            ctxMenuCut.Click += new EventHandler(OnGridCellRMBMenuCut);
                            ctxMenuCut.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.SelectedRows.Count > 0;
                            ctxMenuCut.Name = "MenuCut";
                            ctxMenuCut.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuCut);

                            MenuItem ctxMenuCopy = new MenuItem("Copy");
                            ctxMenuCopy.Click += new EventHandler(OnGridCellRMBMenuCopy);
                            ctxMenuCopy.Enabled = dataGridViewSamples.SelectedRows.Count > 0;
                            ctxMenuCopy.Name = "MenuCopy";
                            ctxMenuCopy.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuCopy);

                            MenuItem ctxMenuPaste = new MenuItem("Paste");
                            ctxMenuPaste.Click += new EventHandler(OnGridCellRMBMenuPaste);
                            // Paste is offered for contained objects or text, but not for
                            // containers alone.
                            ctxMenuPaste.Enabled = (!dataGridViewSamples.ReadOnly) &&
                                (Clipboard.ContainsData(m_sObjContainerObjTypeName) == true || Clipboard.ContainsData(System.Windows.Forms.DataFormats.UnicodeText) == true);
                            ctxMenuPaste.Name = "MenuPaste";
                            ctxMenuPaste.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuPaste);

                            MenuItem ctxMenuIns = new MenuItem("Insert");
                            ctxMenuIns.Click += new EventHandler(OnGridCellRMBMenuInsertBefore);
                            ctxMenuIns.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.SelectedRows.Count > 0;
                            ctxMenuIns.Name = "MenuInsert";
                            ctxMenuIns.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuIns);

                            MenuItem ctxMenuInsC = new MenuItem("Insert Copied Cells");
                            ctxMenuInsC.Click += new EventHandler(OnGridCellRMBMenuInsertCopiedCells);
                            ctxMenuInsC.Enabled = (!dataGridViewSamples.ReadOnly) &&
                                (Clipboard.ContainsData(m_sObjContainerObjTypeName) == true || Clipboard.ContainsData(System.Windows.Forms.DataFormats.UnicodeText) == true);
                            ctxMenuInsC.Name = "MenuInsertCopied";
                            ctxMenuInsC.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuInsC);

                            MenuItem ctxMenuDel = new MenuItem("Delete");
                            ctxMenuDel.Click += new EventHandler(OnGridCellRMBMenuDelete);
                            ctxMenuDel.Enabled = !dataGridViewSamples.ReadOnly && dataGridViewSamples.SelectedRows.Count > 0;
                            ctxMenuDel.Name = "MenuDelete";
                            ctxMenuDel.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuDel);

                            MenuItem ctxMenuItem = new MenuItem("-");
                            ctxMenu.MenuItems.Add(ctxMenuItem);

                            ctxMenuItem = new MenuItem("Cancel");
                            ctxMenuItem.Name = "MenuCancel";
                            ctxMenuItem.Tag = kvp;
                            ctxMenu.MenuItems.Add(ctxMenuItem);

                            // Show the menu at the position of the row
                            int Y = 0;
                            int X = 0;
                            // Sums the widths of displayed columns and heights of displayed rows
                            // before the clicked cell to turn the in-cell mouse position into grid
                            // coordinates.
                            for (int iCol = 0; iCol < e.ColumnIndex; iCol++)
                            {
                                if (dataGridViewSamples.Columns[iCol].Displayed == true)
                                    X += dataGridViewSamples.Columns[iCol].Width;
                            }
                            for (int iRow = 0; iRow < e.RowIndex; iRow++)
                            {
                                if (dataGridViewSamples.Rows[iRow].Displayed == true)
                                    Y += dataGridViewSamples.Rows[iRow].Height;
                            }

                            // Translate to lang
                            Localization.Localize(ctxMenu);

                            // Any open edit is closed before the host sees the menu.
                            dataGridViewSamples.EndEdit();
                            ShowContextMenuEventArgs args = new ShowContextMenuEventArgs(ctxMenu, (GridKey)dataGridViewSamples.Tag, e.RowIndex);

                            if (ShowContextMenu != null)
                                ShowContextMenu(this, args);

                            // The menu shown is args.Menu, so a handler may replace it.
                            if (args.Cancel == false)
                                args.Menu.Show(dataGridViewSamples, new Point(e.X + X, e.Y + Y));
                        }
                    }
                }

                // Records the release point for the next comparison.
                m_iLastX = e.X;
                m_iLastY = e.Y;
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// A double-click on a row with no object adds a row tagged with these args, which
        /// OnRowsAdded passes to CreateRow; a double-click on an object row raises
        /// ContainedObjectDoubleClick.
        /// </summary>
        protected void OnGridCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dataGridViewSamples = (DataGridView)sender;

                // Add the default row if this isn't the "new" row
                if (e.RowIndex >= 0 && dataGridViewSamples.Rows[e.RowIndex].Tag == null)
                {
                    try
                    {
                        // The added row is a copy of the template row and fires RowsAdded.
                        DataGridViewRow newRow = (DataGridViewRow)dataGridViewSamples.RowTemplate.Clone();
                        newRow.Tag = e;

                        dataGridViewSamples.Rows.Add(newRow);
                    }
                    catch (Exception exc)
                    {
                        TracerUtils.Tracer.Exception(exc);
                    }
                }
                else
                {
                    // Must be a selected object only
                    List<object> lisTags = new List<object>();
                    // Collects the distinct objects of the selected rows to send with the event.
                    foreach (DataGridViewCell dgvCell in dataGridViewSamples.SelectedCells)
                    {
                        if (dataGridViewSamples.Rows[dgvCell.RowIndex].Tag != null && lisTags.Contains(dataGridViewSamples.Rows[dgvCell.RowIndex].Tag) == false)
                            lisTags.Add(dataGridViewSamples.Rows[dgvCell.RowIndex].Tag);
                    }

                    if (e.RowIndex >= 0 && ContainedObjectDoubleClick != null)
                    {
                        if (e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0) >= 0)
                        {
                            // If we are going to change the value then the drag operation should be discounted
                            m_bCancelDragDrop = true;
                            // A Link field sends its Tag value; any other field sends its cell
                            // text.
                            if ((m_Columns[e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0)].TypeCode & DisplayFieldType.Link) == DisplayFieldType.Link)
                                ContainedObjectDoubleClick(this, new ContainedObjectEventArgs(dataGridViewSamples.Rows[e.RowIndex].Tag, e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0),
                                    dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag == null ? "" : dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag.ToString(), 
                                    lisTags.ToArray(), dataGridViewSamples.Columns[e.ColumnIndex].HeaderText));
                            else
                                ContainedObjectDoubleClick(this, new ContainedObjectEventArgs(dataGridViewSamples.Rows[e.RowIndex].Tag, e.ColumnIndex - (m_bLineNumbers == true ? 1 : 0),
                                    dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null ? "" : dataGridViewSamples.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(),
                                    lisTags.ToArray(), dataGridViewSamples.Columns[e.ColumnIndex].HeaderText));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }

        /// <summary>
        /// While a button is held, starts a drag once the pointer has moved more than 10 pixels
        /// across and 2 down; smaller moves extend the row selection instead.
        /// </summary>
        protected void OnGridCellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (m_bCancelDragDrop == false && e.Button != MouseButtons.None)
                {
                    DataGridView dataGridViewSamples = (DataGridView)sender;

                    // Trap these clicks to look for drag-drop events
                    if (e.RowIndex >= 0 && e.RowIndex < dataGridViewSamples.RowCount)
                    {
                        int iY = (dataGridViewSamples.Rows[e.RowIndex].Height) * e.RowIndex + e.Y;

                        // Both limits must be passed, so a purely vertical move extends the
                        // selection rather than dragging.
                        if (Math.Abs(e.X - m_iLastX) > 10 && Math.Abs(iY - m_iLastY) > 2)
                        {
                            if (m_bAllowDrag == true)
                                this.OnStartDragDrop(e.Button);
                        }
                        else
                        {
                            // Selects the row under the pointer, and clears the next row in the
                            // direction of travel, so moving back toward the press point shrinks
                            // the selection.
                            dataGridViewSamples.Rows[e.RowIndex].Selected = true;
                            if (iY > m_iLastY && e.RowIndex + 1 < dataGridViewSamples.RowCount &&
                                dataGridViewSamples.Rows[e.RowIndex + 1].Selected == true)
                                dataGridViewSamples.Rows[e.RowIndex + 1].Selected = false;
                            else if (iY < m_iLastY && e.RowIndex > 0 && dataGridViewSamples.Rows[e.RowIndex - 1].Selected == true)
                                dataGridViewSamples.Rows[e.RowIndex - 1].Selected = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TracerUtils.Tracer.Exception(exc);
            }
        }
        #endregion Overriden base control methods / protected methods
        #region Dispose

        /// <summary>
        /// Disposes each bar control, grid and container, and the row/column toolstrip, before the
        /// base class disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Dispose of the grids and remove them from the control
            foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
            {
                // Dispose of those items
                if (typeof(GridKey).IsInstanceOfType(kvp.Value.Tag) == true)
                {
                    GridKey gk = (GridKey)kvp.Value.Tag;
                    if (gk.BarControl != null)
                        gk.BarControl.Dispose();

                    kvp.Value.Tag = null;
                }

                this.Controls.Remove(kvp.Key);
                this.Controls.Remove(kvp.Value);
                kvp.Key.Dispose();

                kvp.Value.Dispose();
            }
            m_sampleGrids.Clear();

            if (m_rowcolToolStrip != null)
            {
                this.Controls.Remove(m_rowcolToolStrip);
                m_rowcolToolStrip.Dispose();
                m_rowcolToolStrip = null;
            }

            base.Dispose(disposing);
        }
        #endregion Dispose
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();

            this.dataGridViewSampleHeadings = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSampleHeadings)).BeginInit();
            this.dataGridViewGroupHeadings = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGroupHeadings)).BeginInit();

            this.panelSampleGrids = new System.Windows.Forms.Panel();
            this.hscrollSampleGrid = new System.Windows.Forms.HScrollBar();
            this.vscrollSampleGrid = new System.Windows.Forms.VScrollBar();
            this.panelIntersection = new System.Windows.Forms.Panel();
            this.SuspendLayout();


            // panelSampleGrids
            // 
            this.panelSampleGrids.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.panelSampleGrids.Location = new System.Drawing.Point(0, 89);
            this.panelSampleGrids.Name = "panelSampleGrids";
            this.panelSampleGrids.Size = new System.Drawing.Size(606, 236);
            this.panelSampleGrids.TabStop = true;
            this.panelSampleGrids.TabIndex = 11;
            // 
            // hscrollSampleGrid
            // 
            this.hscrollSampleGrid.Location = new System.Drawing.Point(0, 213);
            this.hscrollSampleGrid.Name = "hscrollSampleGrid";
            this.hscrollSampleGrid.Size = new System.Drawing.Size(284, 17);
            this.hscrollSampleGrid.TabIndex = 1;
            this.hscrollSampleGrid.Visible = false;
            this.hscrollSampleGrid.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnHScroll);
            // 
            // vscrollSampleGrid
            // 
            this.vscrollSampleGrid.Location = new System.Drawing.Point(267, 0);
            this.vscrollSampleGrid.Name = "vscrollSampleGrid";
            this.vscrollSampleGrid.Size = new System.Drawing.Size(17, 230);
            this.vscrollSampleGrid.TabIndex = 2;
            this.vscrollSampleGrid.Visible = false;
            this.vscrollSampleGrid.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnVScroll);
            // 
            // panelIntersection
            // 
            this.panelIntersection.Location = new System.Drawing.Point(284, 267);
            this.panelIntersection.Name = "panelIntersection";
            this.panelIntersection.Size = new System.Drawing.Size(17, 17);
            this.panelIntersection.TabIndex = 2;
            this.panelIntersection.Visible = false;
            // 
            // dataGridViewSampleHeadings
            // 
            this.dataGridViewSampleHeadings.AllowUserToAddRows = false;
            this.dataGridViewSampleHeadings.AllowUserToDeleteRows = false;
            this.dataGridViewSampleHeadings.AllowUserToResizeColumns = false;
            this.dataGridViewSampleHeadings.BackgroundColor = System.Drawing.Color.Beige;
            this.dataGridViewSampleHeadings.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridViewSampleHeadings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewSampleHeadings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSampleHeadings.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewSampleHeadings.EnableHeadersVisualStyles = false;
            this.dataGridViewSampleHeadings.Location = new System.Drawing.Point(0, 66);
            this.dataGridViewSampleHeadings.Name = "dataGridViewSampleHeadings";
            this.dataGridViewSampleHeadings.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewSampleHeadings.RowHeadersVisible = false;
            this.dataGridViewSampleHeadings.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewSampleHeadings.RowTemplate.Height = 29;
            this.dataGridViewSampleHeadings.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSampleHeadings.Size = new System.Drawing.Size(606, 23);
            this.dataGridViewSampleHeadings.TabIndex = 5;
            this.dataGridViewSampleHeadings.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnSampleHeadingSelected);


            // dataGridViewGroupHeadings
            // 
            this.dataGridViewGroupHeadings.AllowUserToAddRows = false;
            this.dataGridViewGroupHeadings.AllowUserToDeleteRows = false;
            this.dataGridViewGroupHeadings.AllowUserToResizeColumns = false;
            this.dataGridViewGroupHeadings.BackgroundColor = System.Drawing.Color.Beige;
            this.dataGridViewGroupHeadings.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridViewGroupHeadings.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewGroupHeadings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewGroupHeadings.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewGroupHeadings.EnableHeadersVisualStyles = false;
            this.dataGridViewGroupHeadings.Location = new System.Drawing.Point(0, 43);
            this.dataGridViewGroupHeadings.Name = "dataGridViewGroupHeadings";
            this.dataGridViewGroupHeadings.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewGroupHeadings.RowHeadersVisible = false;
            this.dataGridViewGroupHeadings.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewGroupHeadings.RowTemplate.Height = 29;
            this.dataGridViewGroupHeadings.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewGroupHeadings.Size = new System.Drawing.Size(606, 23);
            this.dataGridViewGroupHeadings.TabIndex = 5;

            // ContainedObjectDisplay
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.vscrollSampleGrid);
            this.Controls.Add(this.hscrollSampleGrid);
            this.Controls.Add(this.panelIntersection);
            this.Controls.Add(this.panelSampleGrids);
            this.Controls.Add(this.dataGridViewSampleHeadings);
            this.Controls.Add(this.dataGridViewGroupHeadings);
            this.Name = "SequenceDisplay";
            this.Size = new System.Drawing.Size(606, 325);

            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSampleHeadings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewGroupHeadings)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        #region Member Variables
        // Components - Container for the Disposable components contained by this box
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The (grid, container) pairs in stacking order; the container is a Panel or a
        /// DropDownPanel. Toolbar row actions use the last entry, and the CreateRow callback uses
        /// positions in this list.
        /// </summary>
        private List<KeyValuePair<DataGridView, Control>> m_sampleGrids = new List<KeyValuePair<DataGridView, Control>>();
        /// <summary>
        /// Null until SetColumns runs; field i matches grid column i, or i + 1 with line numbers.
        /// </summary>
        private List<DisplayField> m_Columns;
        private Panel panelSampleGrids;
        private DataGridView dataGridViewSampleHeadings;
        private bool m_bReadonly = false;
        private DataGridView dataGridViewGroupHeadings;
        /// <summary>
        /// Created in the constructor and replaced only by CreateRowColToolstrip; Dispose sets it
        /// to null.
        /// </summary>
        private RowColumnToolStrip m_rowcolToolStrip = null;
        /// <summary>
        /// The grid column index, numbering column included, drawn with the darker highlight; -1
        /// means none.
        /// </summary>
        private int m_iSelectedColumn = -1;
        private VScrollBar vscrollSampleGrid;
        private HScrollBar hscrollSampleGrid;
        private Panel panelIntersection;
        public Color GradientStart = System.Drawing.Color.FromArgb(255, 255, 192);
        public Color GradientEnd = System.Drawing.Color.Beige;

        #endregion

        /// <summary>
        /// Objects to select again when AddItem adds them back; filled by RemoveAllItems and each
        /// entry used once.
        /// </summary>
        private List<object> m_selectedSamples = null;
        #region "Public properties"

        /// <summary>
        /// Returns the GridKeys of the current grids in stacking order, taken from the container
        /// Tags.
        /// </summary>
        public GridKey[] GridKeys
        {
            get
            {
                List<GridKey> lis = new List<GridKey>();
                foreach (KeyValuePair<DataGridView, Control> kvp in m_sampleGrids)
                {
                    if (typeof(GridKey).IsInstanceOfType(kvp.Value.Tag) == true)
                        lis.Add((GridKey)kvp.Value.Tag);
                }
                return lis.ToArray();
            }
        }
        #endregion "Public properties"
        /// <summary>
        /// Drag and clipboard format for container data; compared with the first format of dropped
        /// or pasted data.
        /// </summary>
        private String m_sObjContainerTypeName;
        /// <summary>
        /// Drag and clipboard format for contained objects; Copy also writes the row objects under
        /// this name.
        /// </summary>
        private String m_sObjContainerObjTypeName;
        /// <summary>
        /// Set by a double-click so the press that began it does not start a drag; the next mouse
        /// down clears it.
        /// </summary>
        private bool m_bCancelDragDrop = false;
    }
}
