/*
 * Shows rows of data in a scrollable grid made of ordinary WinForms controls, cloned from one
 * template control per column, with an optional alternative template per column. Rows are GridRow
 * objects held in a dictionary keyed by tag, plus a list that gives display order. Only as many
 * row panels exist as fit the height, and vertical scrolling changes m_iTopRow and refills them
 * through FillGrid. Per-cell settings held by each row's ProxyControl objects are applied to the
 * shown controls by reflection. FitGrid then measures and places columns and scroll bars, and cell
 * events are decoded from control names into grid events.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

using System.Linq;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// The column arrays m_arrColTypes, m_arrAltColTypes, m_arrHeaders and m_arrHeaderAlignment,
    /// and the Labels in panelHeader, are kept at one length by ChangeNumCols, so assigning Cols,
    /// AltCols, Headers or HeaderAlign with a new length resizes them all. Each row panel holds a
    /// Cell_ clone per column, a CellAlt_ clone where an alternative template exists, and a Text_
    /// TextBox beside each NumericUpDown. The middle part of each name is the data row shown, which
    /// is how event handlers find their row. FillGrid must run before FitGrid, since FitGrid looks
    /// cells up by those data-row names.
    /// </summary>
    public class GridUsingFlow : UserControl {
        #region Variables v2.1.6.5
        /// <summary>
        /// Template controls cloned by CopyControl into every row panel; FitGrid overwrites their
        /// Size with the computed column width. An alternative entry is null where a column has no
        /// alternative, and ChangeNumCols gives new columns a Label template and a null
        /// alternative.
        /// </summary>
        private Control[] m_arrColTypes, m_arrAltColTypes; // Types of each column
        private string[] m_arrHeaders; // Headers of each column
        private ContentAlignment[] m_arrHeaderAlignment; // Align the header
        /// <summary>
        /// Row objects keyed by the tag passed to AddRow; InsertRow and UpdateRowIndex re-key them
        /// as the integers 0 to n-1. Tags must be unique, so AddRow ignores a tag that is already
        /// present.
        /// </summary>
        private Dictionary<object, GridRow> m_listRowData; // Data in each cell
        /// <summary>
        /// The same keys as m_listRowData, in display order; a position in this list is the data
        /// row index used by Row, FillGrid, the cell control names and the grid's events.
        /// </summary>
        private List<object> m_indexRowData; // Index of the rows into the dictionary
        private Font m_HeaderFont; // Font for the header
        /// <summary>
        /// Column that receives the spare width in FitGrid, or -1 to split it evenly; it starts at
        /// 0, so the first column is widened until this is set otherwise.
        /// </summary>
        private int m_iFillCol;
        /// <summary>
        /// Data row shown in the first row panel; set by OnVScroll, reset to 0 by ClearRows and
        /// moved back by RemoveRowAt when it would point past the rows.
        /// </summary>
        private int m_iTopRow; // Top row of grid
        private bool m_bLockEnabled = false; // Cells are lockable
        private bool m_bReadOnly = false; // Controls cannot be edited
        /// <summary>
        /// Cleared by SuspendLayout and set by ResumeLayout; while false, FillGrid and FitGrid
        /// return without doing anything.
        /// </summary>
        private bool m_bDraw = true;
        /// <summary>
        /// Set for the length of FillGrid so that OnCellTextChanged ignores the change events
        /// caused by writing values into controls.
        /// </summary>
        private bool m_bIgnoreEvent = false; // Ignore value changed;
        /// <summary>
        /// Both heights are recomputed from measured text and template sizes by
        /// OnGridUsingFlowResize, FitGrid and VirtualSize, so values set through HeaderHeight or
        /// RowHeight last only until one of those runs.
        /// </summary>
        private int m_HeaderHeight;
        private int m_RowHeight;

        /// <summary>
        /// This class represents a row in the grid control
        /// </summary>
        public class GridRow {
            /// <summary>
            /// One data row: its values, its identity tag and one ProxyControl per column. A row
            /// has no controls of its own; FillGrid shows it in whichever panel its display
            /// position maps to, so every per-cell setting is kept here.
            /// </summary>
            private object m_Tag;
            private object[] m_values;
            private GridUsingFlow m_parent;
            /// <summary>
            /// One proxy per value, created when Values or SetValuesLimitedUpdate receives an array
            /// whose length differs from the current count. AddRow and InsertRow copy each column
            /// template's Tag into the matching proxy, which requires at least as many values as
            /// columns.
            /// </summary>
            public ProxyControl[] Controls;
            /// <summary>
            /// Sized alongside Controls whenever the proxies are rebuilt.
            /// </summary>
            public object[] Keys;
            /// <summary>
            /// For each column, maps property names to values that FillGrid applies to the cell's
            /// control by reflection; object[] values are item lists. The empty initial array is
            /// replaced when Values is first set.
            /// </summary>
            internal Dictionary<string, object>[] m_mapProperties = new Dictionary<string, object>[0];

            /// <summary>
            /// Identity object
            /// </summary>
            public object Tag {
                get { return m_Tag; }
                set { m_Tag = value; }
            }

            /// <summary>
            /// The values in the the row in the grid
            /// </summary>
            public object[] Values {
                // Returns the stored array itself, so writing an element through it, as
                // OnCellTextChanged does, changes the row without a redraw.
                get {
                    return m_values;
                }
                set {
                    // Proxies and their property maps are rebuilt only when the count changes.
                    // Assigning an array of the same length keeps every cell's overrides, locks
                    // and tags, while a different length discards them.
                    if (Controls == null || Controls.Length != value.Length) {
                        Controls = new ProxyControl[value.Length];
                        Keys = new object[value.Length];
                        m_mapProperties = new Dictionary<string, object>[value.Length];
                        for (int i = 0; i < value.Length; i++) {
                            Controls[i] = new ProxyControl(this, m_parent, i);
                            m_mapProperties[i] = new Dictionary<string, object>();
                        }
                    }
                    m_values = value;
                    // Redraws every visible row and column, not just this row.
                    m_parent.FillGrid(null);
                }
            }

            /// <summary>
            /// Copies only the columns listed in arrUpdCols into the existing value array, then
            /// redraws just those columns in every visible row. Values must already have been
            /// assigned, because the copy writes into that array in place. Example: arrUpdCols {2}
            /// with arrValues {a, b, c} sets column 2 to c and leaves columns 0 and 1 unchanged.
            /// </summary>
            public void SetValuesLimitedUpdate(object[] arrValues, int[] arrUpdCols) {
                // Same rebuild rule as the Values setter.
                if (Controls == null || Controls.Length != arrValues.Length) {
                    Controls = new ProxyControl[arrValues.Length];
                    Keys = new object[arrValues.Length];
                    m_mapProperties = new Dictionary<string, object>[arrValues.Length];
                    for (int i = 0; i < arrValues.Length; i++) {
                        Controls[i] = new ProxyControl(this, m_parent, i);
                        m_mapProperties[i] = new Dictionary<string, object>();
                    }
                }
                for (int i = 0; i < arrUpdCols.Length; i++) {
                    m_values[arrUpdCols[i]] = arrValues[arrUpdCols[i]];
                }
                m_parent.FillGrid(new List<int>(arrUpdCols));
            }

            /// <summary>
            /// This class is a row in a grid
            /// </summary>
            internal GridRow(GridUsingFlow parent) {
                // Only the grid constructs rows, passing itself so that proxies and value changes
                // can call FillGrid.
                m_parent = parent;
            }

            /// <summary>
            /// Stands in for one cell's control, with m_index as the column. Its settings live in
            /// the row's m_mapProperties entry for that column, because the real control in a panel
            /// shows different rows as the view scrolls. Setters store the value and redraw the
            /// whole grid. Getters for a property not yet set read it from the column template by
            /// reflection (the alternative template when UseAltControl is set and one exists) and
            /// cache it, so from then on FillGrid applies that value to the cell as an override
            /// too.
            /// </summary>
            public class ProxyControl {
                private object m_objTag;
                private GridRow m_parent;
                private GridUsingFlow m_gparent;
                private int m_index;

                /// <summary>
                /// This class is used to fill a cell with contents
                /// </summary>
                internal ProxyControl(GridRow parent, GridUsingFlow gparent, int i) {
                    // gparent is the grid, needed for its templates and for FillGrid.
                    m_parent = parent;
                    m_gparent = gparent;
                    m_index = i;
                }
                /// <summary>
                /// UseAltControl, StringValue and Locked are plain flags read by FillGrid, and
                /// setting them does not redraw, so a RefreshGrid or a redrawing setter must
                /// follow. StringValue only matters where the cell's main control is a
                /// NumericUpDown, which is then replaced by its Text_ TextBox. Locked is applied
                /// through Lock or Unlock on LockableUserControl cells.
                /// </summary>
                public bool UseAltControl { get; set; }
                /// <summary>
                /// Always convert the control value to a string type value
                /// </summary>
                public bool StringValue { get; set; }
                /// <summary>
                /// Value to indicate if the cell is locked
                /// </summary>
                public bool Locked { get; set; }

                /// <summary>
                /// The string value of the contents.
                /// </summary>
                public string Text {
                    // Converts the stored value with ToString, so it throws when the value is
                    // null.
                    get { return m_parent.m_values[m_index].ToString(); }
                    set {
                        // Replaces the stored value with the string itself, so a numeric cell
                        // holds text until another value is set.
                        m_parent.m_values[m_index] = value;
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// The maximum value that a control can take in the datagridview
                /// </summary>
                public double Maximum {
                    get {
                        // The first read caches the template's Maximum as a double; the template
                        // must have a Maximum property or this throws. A cell with a cached value
                        // no longer follows later changes to the template.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Maximum")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("Maximum", Convert.ToDouble(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("Maximum").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("Maximum", Convert.ToDouble(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("Maximum").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (double)m_parent.m_mapProperties[m_index]["Maximum"];
                    }
                    // Stores an override for this cell only and redraws. FillGrid converts it to
                    // decimal when the control's Maximum is decimal, clamping values beyond the
                    // decimal range.
                    set {
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Maximum")) {
                            m_parent.m_mapProperties[m_index].Add("Maximum", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["Maximum"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// The minimum value accepted for entry into the control
                /// </summary>
                public double Minimum {
                    get {
                        // Cached from the template on first read, with the same rules as Maximum.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Minimum")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("Minimum", Convert.ToDouble(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("Minimum").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("Minimum", Convert.ToDouble(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("Minimum").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (double)m_parent.m_mapProperties[m_index]["Minimum"];
                    }
                    // Applied before the cell's value in FillGrid, so a new Minimum also clamps
                    // the value shown.
                    set {
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Minimum")) {
                            m_parent.m_mapProperties[m_index].Add("Minimum", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["Minimum"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// How many decimal places to display
                /// </summary>
                public int DecimalPlaces {
                    get {
                        // Cached as an int from the template on first read; the template must have
                        // a DecimalPlaces property.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("DecimalPlaces")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("DecimalPlaces", Convert.ToInt32(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("DecimalPlaces").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("DecimalPlaces", Convert.ToInt32(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("DecimalPlaces").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (int)m_parent.m_mapProperties[m_index]["DecimalPlaces"];
                    }
                    // Applied to the cell's control by reflection only if its type has
                    // DecimalPlaces.
                    set {
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("DecimalPlaces")) {
                            m_parent.m_mapProperties[m_index].Add("DecimalPlaces", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["DecimalPlaces"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// The values that are in the cell
                /// </summary>
                public Double Value {
                    get {
                        // Reads the map entry, not the row's values, so it returns the last Value
                        // set through this proxy, or the template's Value cached on first read.
                        // Edits made through Values, through Text or by the user change only the
                        // row's values.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Value")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("Value", Convert.ToDouble(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("Value").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("Value", Convert.ToDouble(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("Value").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (double)m_parent.m_mapProperties[m_index]["Value"];
                    }
                    set {
                        // Writes both the row's values and the map so the two agree. FillGrid
                        // applies the map first and the row value afterwards, so the row value
                        // decides what is shown.
                        m_parent.m_values[m_index] = value;
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Value")) {
                            m_parent.m_mapProperties[m_index].Add("Value", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["Value"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// Indicates if the control is visible in the grid
                /// </summary>
                public bool Visible {
                    get {
                        // Cached from the template's Visible on first read.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Visible")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("Visible", Convert.ToBoolean(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("Visible").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("Visible", Convert.ToBoolean(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("Visible").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (bool)m_parent.m_mapProperties[m_index]["Visible"];
                    }
                    set {
                        // FillGrid hides the cell when this is false, and also when the cell's
                        // value is null, whatever this flag says.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Visible")) {
                            m_parent.m_mapProperties[m_index].Add("Visible", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["Visible"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// Indicates is the control can be edited
                /// </summary>
                public bool ReadOnly {
                    get {
                        // Cached from the template on first read; the template must have a
                        // ReadOnly property.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("ReadOnly")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("ReadOnly", Convert.ToBoolean(m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("ReadOnly").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null)));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("ReadOnly", Convert.ToBoolean(m_gparent.m_arrColTypes[m_index].GetType().GetProperty("ReadOnly").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null)));
                            }
                        }
                        return (bool)m_parent.m_mapProperties[m_index]["ReadOnly"];
                    }
                    set {
                        // Applied only to controls whose type has a ReadOnly property; the grid's
                        // own ReadOnly works through Enabled instead.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("ReadOnly")) {
                            m_parent.m_mapProperties[m_index].Add("ReadOnly", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["ReadOnly"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// Identifying object
                /// </summary>
                public object Tag {
                    get { return m_objTag; }
                    set { m_objTag = value; }
                }
                /// <summary>
                /// Choices for a list cell, returned as a cached array. On first read the
                /// template's Items must be a ComboBox.ObjectCollection, otherwise the cast throws.
                /// Its entries are copied once, so later changes to the template's list do not
                /// reach this cell.
                /// </summary>
                public object[] Items {
                    get {
                        // Stays empty when the template's Items getter returns null.
                        object[] r = new object[0];
                        if (!(m_parent.m_mapProperties[m_index].ContainsKey("Items"))) {
                            System.Windows.Forms.ComboBox.ObjectCollection arr = null;
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                arr = (System.Windows.Forms.ComboBox.ObjectCollection)m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("Items").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null);
                            } else {
                                arr = (System.Windows.Forms.ComboBox.ObjectCollection)m_gparent.m_arrColTypes[m_index].GetType().GetProperty("Items").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null);
                            }
                            if (arr != null) {
                                r = new Object[arr.Count];
                                int i = 0;
                                foreach (object s in arr) {
                                    r[i++] = s;
                                }
                            }
                            m_parent.m_mapProperties[m_index].Add("Items", r);
                        }
                        r = (object[])m_parent.m_mapProperties[m_index]["Items"];
                        return r;
                    }
                    set {
                        // In FillGrid an array set here is merged into the control's own Items:
                        // entries missing from the control are added and, where the collection
                        // supports it, entries not in the array are removed.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("Items")) {
                            m_parent.m_mapProperties[m_index].Add("Items", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["Items"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                public object SelectedItem {
                    get {
                        // Cached from the template on first read. After every redraw FillGrid
                        // copies the control's actual selection back here through
                        // UpdateSelectedItem, so reads follow what was last shown for this cell.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("SelectedItem")) {
                            if (UseAltControl && m_gparent.m_arrAltColTypes[m_index] != null) {
                                m_parent.m_mapProperties[m_index].Add("SelectedItem", m_gparent.m_arrAltColTypes[m_index].GetType().GetProperty("SelectedItem").GetGetMethod().Invoke(m_gparent.m_arrAltColTypes[m_index], null));
                            } else {
                                m_parent.m_mapProperties[m_index].Add("SelectedItem", m_gparent.m_arrColTypes[m_index].GetType().GetProperty("SelectedItem").GetGetMethod().Invoke(m_gparent.m_arrColTypes[m_index], null));
                            }
                        }
                        return m_parent.m_mapProperties[m_index]["SelectedItem"];
                    }
                    set {
                        // Setting stores the wanted selection and redraws; FillGrid applies it by
                        // reflection if the control has SelectedItem.
                        if (!m_parent.m_mapProperties[m_index].ContainsKey("SelectedItem")) {
                            m_parent.m_mapProperties[m_index].Add("SelectedItem", value);
                        } else {
                            m_parent.m_mapProperties[m_index]["SelectedItem"] = value;
                        }
                        m_gparent.FillGrid(null);
                    }
                }
                /// <summary>
                /// Stores without calling FillGrid, which is why FillGrid itself uses this instead
                /// of the setter and so avoids starting a redraw from within a redraw.
                /// </summary>
                internal void UpdateSelectedItem(object value) {
                    if (!m_parent.m_mapProperties[m_index].ContainsKey("SelectedItem")) {
                        m_parent.m_mapProperties[m_index].Add("SelectedItem", value);
                    } else {
                        m_parent.m_mapProperties[m_index]["SelectedItem"] = value;
                    }
                }
            }
        }

        /// <summary>
        /// This class represents the location of a cell in the grid
        /// </summary>
        public class CellData {
            /// <summary>
            /// Plain holder for a cell's row and column, parsed from a cell control's name, and the
            /// control's Text; OnValidating and OnClick pass it to handlers as the sender.
            /// </summary>
            private int m_iRow;
            private int m_iCol;
            private string m_iValue;

            /// <summary>
            /// The row number of the cell
            /// </summary>
            public int Row {
                get { return m_iRow; }
                set { m_iRow = value; }
            }
            /// <summary>
            /// The column number of the cell
            /// </summary>
            public int Column {
                get { return m_iCol; }
                set { m_iCol = value; }
            }
            /// <summary>
            /// The value in the cell.
            /// </summary>
            public string Value {
                get { return m_iValue; }
                set { m_iValue = value; }
            }
        }

        /// <summary>
        /// The delegate that will be invoked with regard to mouse event handling.
        /// </summary>
        public event MouseEventHandler GridMouseClick;
        /// <summary>
        /// Raised by OnCellTextChanged after the new value is stored in the row. The arguments are
        /// built as (column, row), the DataGridViewCellEventArgs constructor order, with row being
        /// the data row index rather than the panel index.
        /// </summary>
        public event DataGridViewCellEventHandler CellValueChanged;
        /// <summary>
        /// Raised by OnLockToggled with the column and data row parsed from the lock control's Key.
        /// </summary>
        public event DataGridViewCellEventHandler CellLockChanged;
        /// <summary>
        /// Raised by OnValidating with a CellData as sender and null arguments.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler CellValidating;
        /// <summary>
        /// Raised by OnClick with a CellData as sender and the original click arguments.
        /// </summary>
        public event EventHandler CellClicked;

        /// <summary>
        /// For each template instance, holds the properties CopyControl copies and a snapshot of
        /// its item collections, so reflection over a template's properties runs only once; cleared
        /// in Dispose.
        /// </summary>
        Dictionary<Control, List<KeyValuePair<PropertyInfo, object[]>>> mapTemplateProperties = new Dictionary<Control, List<KeyValuePair<PropertyInfo, object[]>>>();
        #endregion Variables v2.1.6.5
        #region Constructors v2.1.6.5
        /// <summary>
        ///  Constructor of the class.
        /// </summary>
        public GridUsingFlow() {
            // Creates the header, grid and scroll bar panels, which must exist before the handlers
            // below are attached to flowLayoutPanelGrid.
            InitializeComponent();

            // Header text starts in the control's own font until HeaderFont is set.
            m_HeaderFont = this.Font;

            // Measuring needs a window handle, which is absent during construction, so the Load
            // handler repeats the resize pass that builds the row panels.
            this.Resize += new EventHandler(OnGridUsingFlowResize);
            this.Load += new EventHandler(OnGridUsingFlowLoad);
            this.Click += new EventHandler(OnClick);
            // Clicks on the grid and on its row area reach OnMouseClick, which re-raises them as
            // GridMouseClick.
            this.MouseClick += new MouseEventHandler(OnMouseClick);
            this.flowLayoutPanelGrid.MouseClick += new MouseEventHandler(OnMouseClick);

            // No columns and no rows at the start; setting Cols or Headers grows every column
            // array together through ChangeNumCols.
            m_arrColTypes = new Control[] { };
            m_arrAltColTypes = new Control[] { };
            m_arrHeaders = new string[] { };
            m_arrHeaderAlignment = new ContentAlignment[] { };
            m_listRowData = new Dictionary<object, GridRow>();
            m_indexRowData = new List<object>();
        }
        #endregion Constructors v2.1.6.5
        #region Properties v2.1.6.5
        /// <summary>
        /// Gets or sets a value to indicate if control are lockable
        /// </summary>
        public bool LockEnabled {
            get {
                return m_bLockEnabled;
            }
            set {
                // Only a real change walks the panels, setting Lockable on every
                // LockableUserControl that is a direct child of a row panel; panels made later get
                // the flag in AddControlRow.
                if (m_bLockEnabled != value) {
                    m_bLockEnabled = value;
                    foreach (Control c in this.flowLayoutPanelGrid.Controls) {
                        if (c is Panel) {
                            foreach (Control c2 in c.Controls) {
                                if (c2 is LockableUserControl) {
                                    (c2 as LockableUserControl).Lockable = m_bLockEnabled;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the cell template
        /// </summary>
        public Control[] Cols {
            // Returns the live template array. A template's property values are copied into a row
            // panel when that panel is built, so later changes reach only panels built afterwards
            // and proxy values not yet cached.
            get {
                return (m_arrColTypes);
            }
            set {
                // ChangeNumCols runs first so the other column arrays and header labels match the
                // new count; the assignment then replaces the placeholder Label templates it
                // created.
                this.ChangeNumCols(m_arrHeaders.Length, value.Length);
                m_arrColTypes = value;
                // All row panels are taken out so that the resize pass below rebuilds them from
                // the new templates.
                this.flowLayoutPanelGrid.Controls.Clear();
                this.OnGridUsingFlowResize(this, new System.EventArgs());
            }
        }
        /// <summary>
        /// Gets or sets the alternative cell template
        /// </summary>
        public Control[] AltCols {
            get {
                return m_arrAltColTypes;
            }
            set {
                // value needs one entry per column, null for columns without an alternative. Like
                // Cols, it resizes the other arrays to its length and rebuilds the row panels.
                this.ChangeNumCols(m_arrHeaders.Length, value.Length);
                m_arrAltColTypes = value;
                this.flowLayoutPanelGrid.Controls.Clear();
                this.OnGridUsingFlowResize(this, new System.EventArgs());
            }
        }
        /// <summary>
        /// Gets or sets the headers
        /// </summary>
        public string[] Headers {
            get {
                return (m_arrHeaders);
            }
            set {
                // Assigned before ChangeNumCols so that its Array.Resize of m_arrHeaders keeps
                // these texts.
                this.m_arrHeaders = value;
                // When more headers than columns are given, new columns with a Label template and
                // new header labels are added first, so the loop below finds a label for each
                // header. Example: three columns and four headers add a fourth column before the
                // four texts are written.
                this.ChangeNumCols(m_arrColTypes.Length, m_arrHeaders.Length);
                for (int i = 0; i < m_arrHeaders.Length; i++) {
                    this.panelHeader.Controls[i].Text = m_arrHeaders[i];
                }
                this.OnGridUsingFlowResize(this, new System.EventArgs());
            }
        }
        /// <summary>
        /// Gets or sets the positioning of the header. 
        /// </summary>
        public ContentAlignment[] HeaderAlign {
            get {
                return (m_arrHeaderAlignment);
            }
            set {
                // Same resizing rule as Headers; each header control is cast to Label, which holds
                // for those ChangeNumCols creates.
                m_arrHeaderAlignment = value;
                this.ChangeNumCols(m_arrColTypes.Length, m_arrHeaderAlignment.Length);
                for (int i = 0; i < m_arrHeaderAlignment.Length; i++) {
                    ((Label)this.panelHeader.Controls[i]).TextAlign = m_arrHeaderAlignment[i];
                }
                this.OnGridUsingFlowResize(this, new System.EventArgs());
            }
        }
        /// <summary>
        /// Gets or sets the Font of the header text
        /// </summary>
        public Font HeaderFont {
            get {
                return (m_HeaderFont);
            }
            set {
                m_HeaderFont = value;
                // Bounded by m_arrHeaderAlignment.Length, which equals the header count because
                // ChangeNumCols resizes both arrays together.
                for (int i = 0; i < m_arrHeaderAlignment.Length; i++) {
                    this.panelHeader.Controls[i].Font = m_HeaderFont;
                }
                this.OnGridUsingFlowResize(this, new System.EventArgs());
            }
        }
        /// <summary>
        /// Gets the number of rows in the grid.
        /// </summary>
        public int RowCount {
            get {
                // Counts data rows, not the row panels on screen.
                return m_listRowData.Count;
            }
        }

        /// <summary>
        /// Returns the index of the column to be filled with space
        /// </summary>
        public int FillCol {
            get {
                return m_iFillCol;
            }
            set {
                // Lays the columns out again at once.
                m_iFillCol = value;
                FitGrid();
            }
        }

        /// <summary>
        /// Returns the GridRow at the given index
        /// </summary>
        /// <param name="iIndex">The row index</param>
        /// <returns>The row</returns>
        public GridRow Row(int iIndex) {
            GridRow r = null;
            // Looks up by display position through m_indexRowData and returns null, rather than
            // throwing, for an index outside 0 to RowCount-1.
            if (iIndex >= 0 && iIndex < m_indexRowData.Count) {
                r = m_listRowData[m_indexRowData[iIndex]];
            }
            return r;
        }

        /// <summary>
        /// Gets or sets the read-only state of the grid
        /// </summary>
        public bool ReadOnly {
            get {
                return m_bReadOnly;
            }
            set {
                // Only a real change walks every panel, hidden ones included; FillGrid also
                // reapplies the flag to each cell it shows.
                if (m_bReadOnly != value) {
                    m_bReadOnly = value;
                    // Flattens the panels into their child controls so one loop reaches every
                    // cell.
                    foreach (Control c in this.flowLayoutPanelGrid.Controls.Cast<Control>().SelectMany(p => p.Controls.Cast<Control>())) {
                        if (c.Name.StartsWith("Cell_") || c.Name.StartsWith("CellAlt_") || c.Name.StartsWith("Text_")) {
                            c.Enabled = !m_bReadOnly;
                        }
                    }
                }
            }
        }
        #endregion Properties v2.1.6.5
        #region Public Methods v2.1.6.5
        /// <summary>
        /// Add a row to the datagridview
        /// </summary>
        /// <param name="objTag">The object which identifies the row</param>
        /// <param name="objValues">The values in the row</param>
        /// <returns>The grid row added</returns>
        public GridRow AddRow(object objTag, object[] objValues) {
            // Calls from another thread are sent to the UI thread with Invoke, which waits for the
            // row to be added there and returns its result.
            if (this.InvokeRequired) {
                return (GridRow)this.Invoke(new AddRowDelegate(AddRow), new object[] { objTag, objValues });
            } else {
                GridRow r = null;
                // A tag that is already present leaves the grid unchanged and returns null.
                if (!m_listRowData.ContainsKey(objTag)) {
                    r = new GridRow(this);
                    r.Tag = objTag;
                    // Creates the proxies. The redraw this triggers happens before the row is
                    // stored, so the row appears through the resize pass below.
                    r.Values = objValues;
                    for (int i = 0; i < m_arrColTypes.Length; i++) {
                        r.Controls[i].Tag = m_arrColTypes[i].Tag;
                    }
                    m_listRowData.Add(objTag, r);
                    m_indexRowData.Add(objTag);
                    // FitGrid runs, then the resize pass, which adds a panel if there is room,
                    // fills the panels and lays them out.
                    FitGrid();
                    this.OnGridUsingFlowResize(this, new System.EventArgs());
                }
                return r;
            }
        }

        /// <summary>
        /// The delegate for method AddRow.
        /// </summary>
        /// <returns> returns the GridRow that has been added to the datagridview control </returns>
        private delegate GridRow AddRowDelegate(object objTag, object[] objValues);

        /// <summary>
        /// Inserts a row to the datagridview at the given row number
        /// </summary>
        /// <param name="iIndexToInsertTo">Row number to insert to</param>
        /// <param name="objValues">The values in the row</param>
        /// <returns>The row added</returns>
        public GridRow InsertRow(int iIndexToInsertTo, object[] objValues) {
            // Same thread marshalling as AddRow.
            if (this.InvokeRequired) {
                return (GridRow)this.Invoke(new Func<int, object[], GridRow>(InsertRow), new object[] { iIndexToInsertTo, objValues });
            } else {
                // Builds a new collection keyed by display position, puts the new row at
                // iIndexToInsertTo and shifts later rows one place down; each row's Tag is set to
                // its new position. Existing rows must be keyed by the integers 0 to n-1, as left
                // by UpdateRowIndex or an earlier InsertRow, and the index must lie between 0 and
                // RowCount. Example: rows keyed 0, 1, 2 and index 1 give key 0 the old row 0, key
                // 1 the new row, key 2 the old row 1 and key 3 the old row 2.
                Dictionary<object, GridRow> listRowTypes = new Dictionary<object, GridRow>();
                int iTagValue = 0;
                GridRow row = null;

                // Rows before the insertion point keep their key, and their Tag is rewritten as
                // the int equal to it.
                for (int k = 0; k != iIndexToInsertTo; k++) {
                    row = m_listRowData[k];
                    iTagValue = Convert.ToInt32(m_listRowData[k].Tag);

                    listRowTypes.Add(k, row);
                    listRowTypes[k].Tag = iTagValue;
                }
                                GridRow r = null;

                r = new GridRow(this);
                // The new row's tag is its position, not a caller-chosen object; the Tag copying
                // from templates that follows matches AddRow.
                r.Tag = iIndexToInsertTo;
                r.Values = objValues;
                for (int i = 0; i < m_arrColTypes.Length; i++) {
                    r.Controls[i].Tag = m_arrColTypes[i].Tag;
                }
                listRowTypes.Add(iIndexToInsertTo, r);
                listRowTypes[iIndexToInsertTo].Tag = iIndexToInsertTo;

                // Rows from the insertion point on move to key k+1 with their Tag raised by one; a
                // position missing from the old dictionary is skipped.
                for (int k = iIndexToInsertTo; k != m_listRowData.Count; k++) {
                    if (m_listRowData.Keys.Contains(k)) {
                        row = m_listRowData[k];
                        iTagValue = Convert.ToInt32(m_listRowData[k].Tag);

                        iTagValue++;
                        listRowTypes.Add(k + 1, row);
                        listRowTypes[k + 1].Tag = iTagValue;
                    }
                }
                // The original dictionary object is refilled and the display order rebuilt from
                // the new keys, so both collections again hold the same keys.
                m_listRowData.Clear();
                foreach (KeyValuePair<object, GridRow> toAddTo in listRowTypes) {
                    m_listRowData.Add(toAddTo.Key, toAddTo.Value);
                }

                m_indexRowData.Clear();
                m_indexRowData.AddRange(listRowTypes.Keys);

                FitGrid();
                this.OnGridUsingFlowResize(this, new System.EventArgs());
                return r;
            }
        }

        /// <summary>
        /// Gets the row index for the row mathced by the rowname
        /// </summary>
        /// <param name="sRowName">Row name</param>
        /// <returns>The row index</returns>
        public int GetRowIndex(string sRowName) {
            // Compares sRowName with each key's ToString() in the dictionary's enumeration order
            // and returns the first matching position, so integer keys are found by their digits,
            // for example "3" for key 3. Returns -1 for a null or empty name, when nothing
            // matches, or when the lookup throws, in which case the exception is traced.
            int iRowIndex = -1;
            try {
                if (sRowName != null && sRowName != string.Empty && sRowName != "") {
                    for (int i = 0; i != m_listRowData.Keys.Count; i++) {
                        if (sRowName == m_listRowData.ElementAt(i).Key.ToString()) {
                            iRowIndex = i;
                            break;
                        }
                    }
                }
                return iRowIndex;
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
                return -1;
            } finally { 
            }
        }
        /// <summary>
        /// The row index must be maintained when rows are removed from the datagridview
        /// </summary>
        public void UpdateRowIndex() {
            // Re-keys all rows as 0, 1, 2 and so on in the dictionary's enumeration order, for
            // instance after RemoveRows, and rebuilds the display order from those keys. Tags are
            // left unchanged and nothing is redrawn. InsertRow relies on this integer keying.
            Dictionary<object, GridRow> listRowTypes = new Dictionary<object, GridRow>();

            int iTagValue = 0;
            foreach (KeyValuePair<object, GridRow> toAddTo in m_listRowData) {
                listRowTypes.Add(iTagValue, toAddTo.Value);
                iTagValue++;
            }
            m_listRowData.Clear();
            m_listRowData = listRowTypes;

            m_indexRowData.Clear();
            m_indexRowData.AddRange(listRowTypes.Keys);
        }

        /// <summary>
        /// Remove the row at the given row index
        /// </summary>
        /// <param name="iRow">The row index</param>
        public void RemoveRowAt(int iRow) {
            // An index outside 0 to RowCount-1 does nothing.
            if (iRow >= 0 && iRow < m_indexRowData.Count) {
                // The key is removed from both collections so they stay in step.
                object row = m_indexRowData[iRow];
                m_listRowData.Remove(row);
                m_indexRowData.Remove(row);

                // The redraw hides panels that are now past the last row, and FitGrid updates
                // whether the vertical scroll bar is needed.
                FillGrid(null);
                FitGrid();

                // If all rows now fit, the view returns to the top. Otherwise, if the first panel
                // became hidden because m_iTopRow now points past the last row, the view moves up
                // one row. Example: 6 rows shown from m_iTopRow 5 with a scroll bar; removing one
                // leaves 5 rows, panel 0 would show row 5 and is hidden, so m_iTopRow becomes 4.
                if (m_iTopRow > 0) {
                    if (!this.vScrollBar.Visible) {
                        m_iTopRow = 0;
                        FillGrid(null);
                        FitGrid();
                    } else if (this.flowLayoutPanelGrid.Controls.Count > 0 && !this.flowLayoutPanelGrid.Controls[0].Visible) {
                        m_iTopRow--;
                        FillGrid(null);
                        FitGrid();
                    }
                }
            }
        }

        /// <summary>
        /// This function removes row from the grid starting from the specified index and ending with the specified index. 
        /// </summary>
        /// <param name="iStartIndex">Defines starting index of the row to be removed. </param>
        /// <param name="iEndIndex">Defines the ending index of the row to be removed. </param>
        public void RemoveRows(int iStartIndex, int iEndIndex) {
            // Removes from m_listRowData the rows whose keys sit at display positions iStartIndex
            // up to but not including iEndIndex. Nothing happens unless iStartIndex is below
            // iEndIndex and both are at most RowCount. m_indexRowData and the panels are not
            // updated here; UpdateRowIndex rebuilds the display order from the dictionary, and
            // RefreshGrid redraws.
            object row = null;
            try {
                if (iStartIndex <= m_listRowData.Count && iEndIndex <= m_listRowData.Count && iStartIndex < iEndIndex) {
                    for (int i = iStartIndex; i != iEndIndex; i++) {
                        row = m_indexRowData[i];
                        if (row != null) {
                            m_listRowData.Remove(row);
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception is caught and discarded; rows removed before it stay removed.
                string ss = ex.Message;
            } finally {
                row = null;
            }
        }
        /// <summary>
        /// Removes all rows from the grid
        /// </summary>
        public void ClearRows() {
            // Empties both row collections and returns to the top.
            m_listRowData.Clear();
            m_indexRowData.Clear();
            m_iTopRow = 0;
            // The panels are copied to a list first, so they are disposed only after being
            // detached and not while the collection being walked is changing.
            List<Control> listControl = new List<Control>();
            foreach (Control control in this.flowLayoutPanelGrid.Controls) {
                listControl.Add(control);
            }
            this.flowLayoutPanelGrid.Controls.Clear();
            for (int i = 0; i < listControl.Count; i++) {
                listControl[i].Dispose();
            }
            // With no panels left this redraw does nothing; the next resize pass, such as the one
            // AddRow runs, creates fresh panels.
            FillGrid(null);
        }
        /// <summary>
        /// Refresh the view of the grid
        /// </summary>
        public void RefreshGrid() {
            // Writes values into the panels but does not re-measure columns; FitGrid runs on
            // resize, on AddRow and on ResumeLayout(true).
            FillGrid(null);
        }
        /// <summary>
        /// Fill the grid with the required values and settings
        /// </summary>
        private void FillGrid(List<int> listCols) {
            // Panel j shows data row m_iTopRow + j. Panels past the last row are hidden, not
            // removed, so they can be reused on scrolling or when rows are added. For each column
            // in listCols, or every column when it is null, the cell controls are renamed to the
            // data row, one of Cell_, CellAlt_ and Text_ is chosen and shown, the row's overrides
            // and value are applied by reflection, and the selection is read back. Nothing happens
            // while drawing is suspended.
            if (m_bDraw) {
                try {
                    // Stays set until the finally block, even if an exception escapes, so none of
                    // the writes below are reported as edits.
                    m_bIgnoreEvent = true;
                    Control altControl;
                    Control control;
                    Control TextControl;

                    for (int j = 0; j < flowLayoutPanelGrid.Controls.Count; j++) {
                        if (j + m_iTopRow < m_listRowData.Count) {
                            flowLayoutPanelGrid.Controls[j].Visible = true;
                            GridRow row = m_listRowData[m_indexRowData[j + m_iTopRow]];

                            for (int i = 0; i < m_arrColTypes.Length; i++) {
                                // A partial update from SetValuesLimitedUpdate skips the other
                                // columns entirely.
                                if (listCols == null || listCols.Contains(i)) {
                                    control = null;
                                    altControl = null;
                                    TextControl = null;
                                    // Finds this column's controls by prefix and by the column as
                                    // the last name segment, then renames them, and their lock
                                    // Key, to the data row so that handlers decode the row shown
                                    // rather than the panel. Example: m_iTopRow 10, panel 2,
                                    // column 1 turns Cell_2_1 into Cell_12_1.
                                    for (int k = 0; k < flowLayoutPanelGrid.Controls[j].Controls.Count; k++) {
                                        if (flowLayoutPanelGrid.Controls[j].Controls[k].Name.StartsWith("CellAlt_") &&
                                            flowLayoutPanelGrid.Controls[j].Controls[k].Name.EndsWith("_" + i.ToString())
                                            ) {
                                            string sKey = "CellAlt_" + (j + m_iTopRow).ToString() + "_" + i.ToString();
                                            altControl = flowLayoutPanelGrid.Controls[j].Controls[k];
                                            if (altControl is LockableUserControl) {
                                                ((LockableUserControl)altControl).Key = sKey;
                                            }
                                            altControl.Name = sKey;
                                        } else if (
                                            flowLayoutPanelGrid.Controls[j].Controls[k].Name.StartsWith("Cell_") &&
                                            flowLayoutPanelGrid.Controls[j].Controls[k].Name.EndsWith("_" + i.ToString())
                                        ) {
                                            string sKey = "Cell_" + (j + m_iTopRow).ToString() + "_" + i.ToString();
                                            control = flowLayoutPanelGrid.Controls[j].Controls[k];
                                            if (control is LockableUserControl) {
                                                ((LockableUserControl)control).Key = sKey;
                                            }
                                            control.Name = sKey;
                                        } else if (
                                            flowLayoutPanelGrid.Controls[j].Controls[k].Name.StartsWith("Text_") &&
                                            flowLayoutPanelGrid.Controls[j].Controls[k].Name.EndsWith("_" + i.ToString())
                                        ) {
                                            string sKey = "Text_" + (j + m_iTopRow).ToString() + "_" + i.ToString();
                                            TextControl = flowLayoutPanelGrid.Controls[j].Controls[k];
                                            if (TextControl is LockableUserControl) {
                                                ((LockableUserControl)TextControl).Key = sKey;
                                            }
                                            TextControl.Name = sKey;
                                        }
                                    }
                                    // The alternative control is shown only when the proxy asks
                                    // for it, the column has an alternative template and the panel
                                    // holds its clone; the main control and the Text_ box are then
                                    // hidden.
                                    if (row.Controls[i].UseAltControl && m_arrAltColTypes[i] != null && altControl != null) {
                                        if (control != null) {
                                            control.Visible = false;
                                        }
                                        if (TextControl != null) {
                                            TextControl.Visible = false;
                                        }
                                        control = altControl;
                                    } else {
                                        // Otherwise the alternative is hidden, and the Text_
                                        // TextBox replaces a NumericUpDown when the proxy's
                                        // StringValue is set, so the value is shown as free text.
                                        if (altControl != null) {
                                            altControl.Visible = false;
                                        }
                                        if (TextControl != null) {
                                            if (row.Controls[i].StringValue && control is NumericUpDown) {
                                                if (control != null) {
                                                    control.Visible = false;
                                                }
                                                control = TextControl;
                                            } else {
                                                TextControl.Visible = false;
                                            }
                                        }
                                    }
                                    if (control != null) {
                                        // Reapplies the grid's ReadOnly to every shown cell, since
                                        // a panel may have been built after the flag changed.
                                        control.Enabled = !m_bReadOnly;
                                        // A null value hides the cell even when the proxy's
                                        // Visible is true.
                                        bool bVisible = row.Values[i] != null && row.Controls[i].Visible;
                                        control.Visible = bVisible;
                                        if (bVisible) {
                                            PropertyInfo p;
                                            // Overrides go in before the value below so that, for
                                            // example, the cell's own Minimum and Maximum are in
                                            // place when the value is clamped; names the control's
                                            // type lacks are skipped.
                                            foreach (string sPropertyName in row.m_mapProperties[i].Keys) {
                                                if ((p = control.GetType().GetProperty(sPropertyName)) != null) {
                                                    object objValue = row.m_mapProperties[i][sPropertyName];
                                                    // An object[] override is an item list merged into
                                                    // the control's collection. Missing entries are
                                                    // added and, when the collection has Contains,
                                                    // GetEnumerator and Remove, entries not in the array
                                                    // are removed. If any of those three is missing, the
                                                    // collection is cleared first and refilled.
                                                    if (typeof(object[]).IsInstanceOfType(objValue)) {
                                                        object items = p.GetGetMethod().Invoke(control, null);
                                                        MethodInfo add = items.GetType().GetMethod("Add");
                                                        MethodInfo contains = items.GetType().GetMethod("Contains");
                                                        MethodInfo enumInfo = items.GetType().GetMethod("GetEnumerator");
                                                        MethodInfo removeInfo = items.GetType().GetMethod("Remove");
                                                        if (contains == null || enumInfo == null || removeInfo == null) {
                                                            MethodInfo cleanInfo = items.GetType().GetMethod("Clear");
                                                            if (cleanInfo != null) {
                                                                cleanInfo.Invoke(items, null);
                                                            }
                                                        }
                                                        if (add != null) {
                                                            for (int j2 = 0; j2 < ((object[])objValue).Length; j2++) {
                                                                if (contains == null || !(bool)(contains.Invoke(items, new object[] { ((object[])objValue)[j2] }))) {
                                                                    add.Invoke(items, new object[] { ((object[])objValue)[j2] });
                                                                }
                                                            }
                                                        }
                                                        // Extras are gathered first and removed afterwards,
                                                        // since removing while enumerating would alter the
                                                        // collection during the walk.
                                                        if (enumInfo != null && removeInfo != null) {
                                                            List<object> itemList = new List<object>((object[])objValue);
                                                            List<object> removeList = new List<object>();
                                                            System.Collections.IEnumerator enumItems = (System.Collections.IEnumerator)enumInfo.Invoke(items, null);
                                                            while (enumItems.MoveNext()) {
                                                                if (!itemList.Contains(enumItems.Current)) {
                                                                    removeList.Add(enumItems.Current);
                                                                }
                                                            }
                                                            foreach (object item in removeList) {
                                                                removeInfo.Invoke(items, new object[] { item });
                                                            }
                                                        }
                                                    } else {
                                                        // A double headed for a decimal property is clamped
                                                        // first, because Convert.ToDecimal throws for values
                                                        // outside the decimal range. A decimal built from
                                                        // three all-ones words with scale 0 is
                                                        // decimal.MaxValue, and with the sign flag it is
                                                        // decimal.MinValue. Example: a Maximum override of
                                                        // 1e30 becomes decimal.MaxValue.
                                                        if (p.PropertyType == typeof(decimal)) {
                                                            if (typeof(double).IsInstanceOfType(objValue)) {
                                                                if ((Double)objValue > (double)decimal.MaxValue) {
                                                                    objValue = new decimal(-1, -1, -1, false, 0);
                                                                } else if ((Double)objValue < (double)decimal.MinValue) {
                                                                    objValue = new decimal(-1, -1, -1, true, 0);
                                                                } else {
                                                                    objValue = Convert.ToDecimal(objValue);
                                                                }
                                                            } else {
                                                                objValue = Convert.ToDecimal(objValue);
                                                            }
                                                        }
                                                        // Writes only when the control's current value is
                                                        // non-null and differs from the override; a failure
                                                        // to set one property is ignored so the remaining
                                                        // overrides still apply.
                                                        try {
                                                            if (objValue != null) {
                                                                object pItem = p.GetGetMethod().Invoke(control, null);
                                                                object val = pItem;
                                                                if (pItem != null && !(val.Equals(objValue))) {
                                                                    p.GetSetMethod().Invoke(control, new object[] { objValue });
                                                                }
                                                            }
                                                        } catch (Exception) {//..ignore
                                                        }
                                                    }
                                                }
                                            }
                                            // Controls with Checked take the row value as a bool:
                                            // a bool is used as is, any other value type counts as
                                            // true when nonzero, and anything else counts as
                                            // false. Example: 0 gives false, 2.5 gives true and
                                            // the string "true" gives false.
                                            if ((p = control.GetType().GetProperty("Checked")) != null) {
                                                bool bChecked = false;
                                                if (row.Values[i] != null && typeof(bool).IsInstanceOfType(row.Values[i])) {
                                                    bChecked = (bool)row.Values[i];
                                                } else if (row.Values[i] != null && row.Values[i].GetType().IsValueType) {
                                                    bChecked = (Convert.ToDouble(row.Values[i]) != 0);
                                                }
                                                if ((bool)p.GetGetMethod().Invoke(control, null) != bChecked) {
                                                    p.GetSetMethod().Invoke(control, new object[] { bChecked });
                                                }
                                            } else if ((p = control.GetType().GetProperty("Value")) != null) {
                                                // Controls with Value get the row value clamped to
                                                // the control's current Minimum and Maximum, which
                                                // already include this cell's overrides. Example:
                                                // 150 with limits 0 and 100 is written as 100,
                                                // converted to decimal for a decimal property. A
                                                // value that does not parse as a double is written
                                                // as 0 without clamping.
                                                if (!p.GetGetMethod().Invoke(control, null).Equals(row.Values[i])) {
                                                    object objValue = row.Values[i];

                                                    Double min = double.MinValue;
                                                    Double max = double.MaxValue;
                                                    PropertyInfo minInfo = control.GetType().GetProperty("Minimum");
                                                    if (minInfo != null) {
                                                        min = Convert.ToDouble(minInfo.GetGetMethod().Invoke(control, null));
                                                    }
                                                    if (null != (minInfo = control.GetType().GetProperty("Maximum"))) {
                                                        max = Convert.ToDouble(minInfo.GetGetMethod().Invoke(control, null));
                                                    }
                                                    Double objCheckValue = 0;
                                                    if (double.TryParse(objValue.ToString(), out objCheckValue)) {
                                                        if (objCheckValue < min) {
                                                            objCheckValue = min;
                                                        }
                                                        if (objCheckValue > max) {
                                                            objCheckValue = max;
                                                        }
                                                    }
                                                    if (p.PropertyType == typeof(decimal)) {
                                                        objValue = Convert.ToDecimal(objCheckValue);
                                                    } else {
                                                        objValue = objCheckValue;
                                                    }

                                                    p.GetSetMethod().Invoke(control, new object[] { objValue });
                                                }
                                            } else if (String.Compare(control.Text, row.Values[i].ToString()) != 0) {
                                                control.Text = row.Values[i].ToString();
                                            }
                                            // The control's actual selection is copied back to the
                                            // proxy without a redraw, so its SelectedItem matches
                                            // what is shown.
                                            if (null != (p = control.GetType().GetProperty("SelectedItem"))) {
                                                object objValue = p.GetGetMethod().Invoke(control, null);
                                                if (objValue != null) {
                                                    row.Controls[i].UpdateSelectedItem(objValue);
                                                }
                                            }
                                            // Lock state is reapplied on every fill, because the
                                            // same control shows different rows as the view
                                            // scrolls.
                                            if (control is LockableUserControl) {
                                                if (row.Controls[i].Locked) {
                                                    ((LockableUserControl)control).Lock();
                                                } else {
                                                    ((LockableUserControl)control).Unlock();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            // No data row maps to this panel, so it is hidden.
                            flowLayoutPanelGrid.Controls[j].Visible = false;
                        }
                    }
                } finally {
                    m_bIgnoreEvent = false;
                }
            }
        }
        #endregion Public Methods v2.1.6.5
        #region Private Methods v2.1.6.5
        /// <summary>
        /// Adds a row control to the grid according to the template specified
        /// </summary>
        private void AddControlRow() {
            // Builds one row panel. Each column's template is cloned and named Cell_panel_column,
            // which FillGrid later changes to the data row, and every handler the control type
            // offers is hooked. A Text_ TextBox is added beside each NumericUpDown, and a CellAlt_
            // clone where the column has an alternative template. The panel is added to
            // flowLayoutPanelGrid last, so the panel count used in the names equals this panel's
            // index.
            Panel newRow = new Panel();
            newRow.BackColor = Color.Transparent;
            newRow.Margin = new Padding(0);
            // Clicks on the empty part of the row are reported as GridMouseClick too.
            newRow.MouseClick += new MouseEventHandler(OnMouseClick);

            //..Loop through row control column template.
            for (int i = 0; i < m_arrColTypes.Length; i++) {
                //..Clone a control to add to the row
                Control newCol = CopyControl(m_arrColTypes[i]);
                newCol.Name = "Cell_" + flowLayoutPanelGrid.Controls.Count.ToString() + "_" + i.ToString();

                //Add the event handlers to the cell control
                EventInfo info;
                // These three events are looked up by reflection because only some control types
                // have them; each is hooked to OnCellTextChanged as a plain EventHandler.
                if ((info = newCol.GetType().GetEvent("SelectedIndexChanged")) != null) {
                    info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                }
                if ((info = newCol.GetType().GetEvent("CheckedChanged")) != null) {
                    info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                }
                if ((info = newCol.GetType().GetEvent("ValueChanged")) != null) {
                    info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                }
                // TextChanged, Validating, Click and MouseClick exist on every Control, so these
                // checks always succeed; a control that raises both a value event and TextChanged
                // reaches OnCellTextChanged once for each.
                if ((info = newCol.GetType().GetEvent("TextChanged")) != null) {
                    newCol.TextChanged += new System.EventHandler(this.OnCellTextChanged);
                }
                if ((info = newCol.GetType().GetEvent("Validating")) != null) {
                    newCol.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
                }
                if ((info = newCol.GetType().GetEvent("Click")) != null) {
                    newCol.Click += new System.EventHandler(this.OnClick);
                }
                if ((info = newCol.GetType().GetEvent("MouseClick")) != null) {
                    newCol.MouseClick += new MouseEventHandler(this.OnMouseClick);
                }
                // A button press is also reported through OnCellTextChanged, so it raises
                // CellValueChanged with the button's Text as the value.
                if (newCol is Button) {
                    newCol.Click += new System.EventHandler(this.OnCellTextChanged);
                }

                // Lock support takes the grid's current LockEnabled and a Key equal to the name;
                // FillGrid later rewrites the Key along with the name, and OnLockToggled parses
                // it.
                if (newCol is LockableUserControl) {
                    ((LockableUserControl)newCol).Lockable = m_bLockEnabled;
                    ((LockableUserControl)newCol).Key = newCol.Name;
                    ((LockableUserControl)newCol).LockToggled += new System.EventHandler(OnLockToggled);
                }
                //..Add the control to the row
                newRow.Controls.Add(newCol);

                //..Some controls don't raise the TextChanged event, add a falsely sized one to catch the event
                if (newCol is NumericUpDown) {
                    // Same name pattern with the Text_ prefix and the numeric control's sizes. It
                    // starts visible, and FillGrid hides it unless StringValue asks for it.
                    TextBox fred = new TextBox();
                    fred.Name = "Text_" + flowLayoutPanelGrid.Controls.Count.ToString() + "_" + i.ToString();
                    fred.Size = newCol.Size;
                    fred.MinimumSize = newCol.MinimumSize;
                    fred.MaximumSize = newCol.MaximumSize;
                    fred.TextChanged += new System.EventHandler(this.OnCellTextChanged);
                    newRow.Controls.Add(fred);
                }

                // The alternative clone is hooked for value changes and lock toggles only, not for
                // Validating, Click or MouseClick.
                if (m_arrAltColTypes[i] != null) {
                    //..Clone a control to add to the row
                    newCol = CopyControl(m_arrAltColTypes[i]);
                    newCol.Name = "CellAlt_" + flowLayoutPanelGrid.Controls.Count.ToString() + "_" + i.ToString();

                    //Add the event handlers to the cell control
                    if ((info = newCol.GetType().GetEvent("SelectedIndexChanged")) != null) {
                        info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                    }
                    if ((info = newCol.GetType().GetEvent("CheckedChanged")) != null) {
                        info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                    }
                    if ((info = newCol.GetType().GetEvent("ValueChanged")) != null) {
                        info.AddEventHandler(newCol, new System.EventHandler(this.OnCellTextChanged));
                    }
                    if ((info = newCol.GetType().GetEvent("TextChanged")) != null) {
                        newCol.TextChanged += new System.EventHandler(this.OnCellTextChanged);
                    }
                    if (newCol is Button) {
                        newCol.Click += new System.EventHandler(this.OnCellTextChanged);
                    }

                    if (newCol is LockableUserControl) {
                        ((LockableUserControl)newCol).Lockable = m_bLockEnabled;
                        ((LockableUserControl)newCol).Key = newCol.Name;
                        ((LockableUserControl)newCol).LockToggled += new System.EventHandler(OnLockToggled);
                    }
                    //..Add the control to the row
                    newRow.Controls.Add(newCol);
                }
            }
            //..Add new row to grid
            flowLayoutPanelGrid.Controls.Add(newRow);
        }

        /// <summary>
        /// Turns a lock toggle into CellLockChanged by parsing the sender's Key, which has the form
        /// prefix_row_column, with row being the data row FillGrid assigned. Example: CellAlt_12_3
        /// yields row 12 and column 3. Nothing is raised when no handler is attached, when the
        /// sender is not a LockableUserControl, or when either number fails to parse; exceptions
        /// are traced.
        /// </summary>
        private void OnLockToggled(object sender, EventArgs e) {
            try {
                if (this.CellLockChanged != null) {
                    if (sender is LockableUserControl) {
                        // Drops the prefix up to the first underscore, then reads the row up to
                        // the next underscore and the column after it.
                        string sKey = ((LockableUserControl)sender).Key.Substring(((LockableUserControl)sender).Key.IndexOf("_") + 1);
                        int iRow;
                        if (int.TryParse(sKey.Substring(0, sKey.IndexOf("_")), out iRow)) {
                            sKey = sKey.Substring(sKey.IndexOf("_") + 1);
                            int iCol;
                            if (int.TryParse(sKey, out iCol)) {
                                CellLockChanged(this, new DataGridViewCellEventArgs(iCol, iRow));
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Removes a control row at the given row index.
        /// </summary>
        /// <param name="iRow">The row index</param>
        private void RemoveControlRowAt(int iRow) {
            // Detaches the panel at iRow before disposing it, which also disposes its cell
            // controls; an index outside the panel range does nothing.
            Control oldNum = null;
            if (flowLayoutPanelGrid.Controls.Count > iRow && 0 <= iRow) {
                oldNum = flowLayoutPanelGrid.Controls[iRow];
                flowLayoutPanelGrid.Controls.RemoveAt(iRow);
            }
            if (oldNum != null) {
                oldNum.Dispose();
            }
        }
        /// <summary>
        /// Gets the header index by searching the header name
        /// </summary>
        /// <param name="sHeaderName">The header name</param>
        /// <returns>The header index</returns>
        public int GetHeaderIndex(string sHeaderName) {
            // Returns the position of the first header equal to sHeaderName, or -1 for a null or
            // empty name, when nothing matches, or when an exception occurs, which is traced.
            int iRowIndex = -1;
            try {
                if (sHeaderName != null && sHeaderName != string.Empty && sHeaderName != "") {
                    for (int i = 0; i != m_arrHeaders.Length; i++) {
                        if (sHeaderName == m_arrHeaders.GetValue(i).ToString()) {
                            iRowIndex = i;
                            break;
                        }
                    }
                }
                return iRowIndex;
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
                return -1;
            } finally {
            }
        }

        /// <summary>
        /// Event handler to control the values held when a cell change is made.
        /// </summary>
        /// <param name="sender">Cell for which the value will be changed</param>
        /// <param name="e">The event arguments</param>
        private void OnCellTextChanged(object sender, EventArgs e) {
            // Turns a change in a cell control into a stored value and a CellValueChanged event.
            // The row and column come from the sender's name. The value comes from Checked, else
            // Value, else Text, and for selection controls from the selected item. The caret and
            // selection are saved first and restored after the handlers run, since handlers may
            // redraw and rewrite the text.
            try {
                // Changes caused by FillGrid itself are not user edits.
                if (m_bIgnoreEvent) {
                    return;
                }
                string sName = ((Control)sender).Name;
                // Nothing is stored unless CellValueChanged has a subscriber.
                if (this.CellValueChanged != null) {
                    if (sName.StartsWith("Cell_") || sName.StartsWith("CellAlt_") || sName.StartsWith("Text_")) {
                        int iRow;
                        // The row is the text between the first and last underscore, and the
                        // column is the text after the last one. Example: CellAlt_12_3 gives row
                        // 12 and column 3, the data row FillGrid assigned.
                        if (int.TryParse(sName.Substring(sName.IndexOf("_") + 1, sName.LastIndexOf('_') - (sName.IndexOf("_") + 1)), out iRow)) {
                            int iCol;
                            if (int.TryParse(sName.Substring(sName.LastIndexOf('_') + 1), out iCol)) {
                                TextBox tbCtl = null;
                                // A control with a TextBox among its direct children has that
                                // child's selection saved; otherwise SelectionStart and
                                // SelectionLength are read by reflection when the type has them.
                                for (int i = 0; i < ((Control)sender).Controls.Count; i++) {
                                    if (((Control)sender).Controls[i] is TextBox) {
                                        tbCtl = (TextBox)(((Control)sender).Controls[i]);
                                        break;
                                    }
                                }
                                // -1 means no selection was captured, so nothing is restored
                                // afterwards.
                                int iSelStart = -1;
                                int iSelLength = 0;
                                object objValue = null;
                                PropertyInfo info;
                                try {
                                    if (null != tbCtl) {
                                        iSelStart = tbCtl.SelectionStart;
                                        iSelLength = tbCtl.SelectionLength;
                                    } else {
                                        if (null != (info = ((Control)sender).GetType().GetProperty("SelectionStart"))) {
                                            iSelStart = (int)info.GetGetMethod().Invoke(((Control)sender), null);
                                        }
                                        if (null != (info = ((Control)sender).GetType().GetProperty("SelectionLength"))) {
                                            iSelLength = (int)info.GetGetMethod().Invoke(((Control)sender), null);
                                        }
                                    }
                                } catch (Exception ex) {
                                    Tracer.Exception(ex, true, false);
                                }
                                if (null != (info = ((Control)sender).GetType().GetProperty("Checked"))) {
                                    objValue = info.GetGetMethod().Invoke(((Control)sender), null);
                                } else if (null != (info = ((Control)sender).GetType().GetProperty("Value"))) {
                                    objValue = info.GetGetMethod().Invoke(((Control)sender), null);
                                } else {
                                    objValue = ((Control)sender).Text;
                                }
                                // Written into the row's array directly, so no redraw happens
                                // here; Row(iRow) is the data row because FillGrid named the
                                // control after it.
                                Row(iRow).Values[iCol] = objValue;
                                // For selection controls the selected item replaces the value. If
                                // the same object is among the proxy's Items, the proxy's
                                // SelectedItem is set too, which redraws the grid; the comparison
                                // is by reference.
                                if (null != (info = ((Control)sender).GetType().GetProperty("SelectedItem"))) {
                                    object pItem = info.GetGetMethod().Invoke(((Control)sender), null);
                                    if (pItem != null) {
                                        objValue = pItem;
                                        foreach (var item in Row(iRow).Controls[iCol].Items) {
                                            if (item == pItem) {
                                                Row(iRow).Controls[iCol].SelectedItem = objValue;
                                                break;
                                            }
                                        }
                                    }
                                    Row(iRow).Values[iCol] = objValue;
                                }
                                // Raised only after the row holds the new value, so handlers can
                                // read it through Row.
                                this.CellValueChanged(this, new DataGridViewCellEventArgs(iCol, iRow));
                                // Restores the caret and selection saved above.
                                if (0 <= iSelStart) {
                                    try {
                                        if (null != tbCtl) {
                                            tbCtl.SelectionStart = iSelStart;
                                            tbCtl.SelectionLength = iSelLength;
                                        } else {
                                            if (null != (info = ((Control)sender).GetType().GetProperty("SelectionStart"))) {
                                                info.GetSetMethod().Invoke(((Control)sender), new object[] { iSelStart });
                                            }
                                            if (null != (info = ((Control)sender).GetType().GetProperty("SelectionLength"))) {
                                                info.GetSetMethod().Invoke(((Control)sender), new object[] { iSelLength });
                                            }
                                        }
                                    } catch (Exception ex) {
                                        Tracer.Exception(ex, true, false);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Reports a cell's Validating as CellValidating with a CellData holding the row, the
        /// column and the control's Text. A number that fails to parse leaves that field at 0. A
        /// name without an underscore makes Substring throw, which is traced, and the event is not
        /// raised.
        /// </summary>
        private void OnValidating(object sender, EventArgs e) {
            CellData cd = null;
            try {
                string sName = ((Control)sender).Name;
                string sText = ((Control)sender).Text;
                int iRow;
                int.TryParse(sName.Substring(sName.IndexOf("_") + 1, sName.LastIndexOf('_') - (sName.IndexOf("_") + 1)), out iRow);
                int iCol;
                int.TryParse(sName.Substring(sName.LastIndexOf('_') + 1), out iCol);
                cd = new CellData();
                cd.Column = iCol;
                cd.Row = iRow;
                cd.Value = sText;
                if (this.CellValidating != null) {
                    CellValidating(cd, null);
                }
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            } finally {
                cd = null;
            }
        }

        /// <summary>
        /// Builds a CellData from the sender in the same way as OnValidating and raises
        /// CellClicked. Clicks whose sender name has no underscore, such as the grid itself, end in
        /// a traced exception and raise nothing.
        /// </summary>
        private void OnClick(object sender, EventArgs e) {
            CellData cd = null;
            try {
                string sName = ((Control)sender).Name;
                string sText = ((Control)sender).Text;
                int iRow;
                int.TryParse(sName.Substring(sName.IndexOf("_") + 1, sName.LastIndexOf('_') - (sName.IndexOf("_") + 1)), out iRow);
                int iCol;
                int.TryParse(sName.Substring(sName.LastIndexOf('_') + 1), out iCol);
                cd = new CellData();
                cd.Column = iCol;
                cd.Row = iRow;
                cd.Value = sText;
                if (this.CellClicked != null) {
                    CellClicked(cd, e);
                }
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            } finally {
                cd = null;
            }
        }

        /// <summary>
        /// This method defines the functionality when a mouse event occurs. 
        /// </summary>
        /// <param name="sender">Defines the mouse event occurred</param>
        /// <param name="e">Gets related event arguments</param>
        private void OnMouseClick(object sender, MouseEventArgs e) {
            // Converts the click point from the sender's client coordinates to this grid's through
            // screen coordinates, so GridMouseClick reports positions relative to the grid
            // whichever child was clicked.
            try {
                Point mouseLoc = this.PointToClient(((Control)sender).PointToScreen(e.Location));
                if (GridMouseClick != null) {
                    GridMouseClick(this, new MouseEventArgs(e.Button, e.Clicks, mouseLoc.X, mouseLoc.Y, e.Delta));
                }
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// This method defines the functionality when the grid has been loaded.
        /// </summary>
        /// <param name="sender">Defines the present object </param>
        /// <param name="e">Gets the related event arguments</param>
        private void OnGridUsingFlowLoad(object sender, EventArgs e) {
            // The handle now exists, so the resize pass can measure text and build the row panels.
            try {
                OnGridUsingFlowResize(sender, e);
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// This method defines the functionality when the grid has been resized.
        /// </summary>
        public void OnGridUsingFlowResize(object sender, System.EventArgs e) {
            // Decides how many row panels fit. The header height is the tallest measured header
            // text. The row height is the tallest column template: its MinimumSize when set, its
            // measured text for a Label, or else its Size. Panels are added or removed to match,
            // then FillGrid and FitGrid run in that order. Without a window handle, or with no
            // columns, the row height stays 0 and nothing else happens.
            try {
                //..Calulate header and row height.
                m_HeaderHeight = 0;
                m_RowHeight = 0;
                //..Prevent "Cannot call CreateGraphics on a control until the window handle is created or the control is parented to another control that is visible." error if handle hasn't (yet) been created.
                if (this.IsHandleCreated && !this.Disposing) {
                    Graphics gfx = this.CreateGraphics();
                    for (int i = 0; i < m_arrHeaders.Length; i++) {
                        // The text is measured with " ." appended, which gives a little more than
                        // the text alone.
                        SizeF sz = gfx.MeasureString(panelHeader.Controls[i].Text + " .", HeaderFont);
                        if ((int)sz.Height > m_HeaderHeight) {
                            m_HeaderHeight = (int)sz.Height;
                        }
                    }
                    for (int i = 0; i < m_arrColTypes.Length; i++) {
                        SizeF sz;
                        // A MinimumSize with either side nonzero wins over measuring.
                        if (m_arrColTypes[i].MinimumSize.Width != 0 || m_arrColTypes[i].MinimumSize.Height != 0) {
                            sz = m_arrColTypes[i].MinimumSize;
                        } else if (m_arrColTypes[i] is Label) {
                            sz = gfx.MeasureString(m_arrColTypes[i].Text + " .", m_arrColTypes[i].Font);
                        } else {
                        sz = m_arrColTypes[i].Size;
                        }
                        if ((int)sz.Height > m_RowHeight) {
                            m_RowHeight = (int)sz.Height;
                        }
                    }
                    // Alternative templates count toward the row height too.
                    for (int i = 0; i < m_arrAltColTypes.Length; i++) {
                        if (m_arrAltColTypes[i] != null) {
                            SizeF sz;
                            if (m_arrAltColTypes[i].MinimumSize.Width != 0 || m_arrAltColTypes[i].MinimumSize.Height != 0) {
                                sz = m_arrAltColTypes[i].MinimumSize;
                            } else if (m_arrAltColTypes[i] is Label) {
                                sz = gfx.MeasureString(m_arrAltColTypes[i].Text + " .", m_arrAltColTypes[i].Font);
                            } else {
                                sz = m_arrAltColTypes[i].Size;
                            }
                            if ((int)sz.Height > m_RowHeight) {
                                m_RowHeight = (int)sz.Height;
                            }
                        }
                    }
                    gfx.Dispose();
                }
                //..Work out how many rows can fit in remaining height of control and adjust controls accordingly.
                if (m_RowHeight > 0) {
                    // 7 pixels are left over, and each row takes its height plus 4. Example:
                    // Height 170, header 15 and row height 20 give floor(148 / 24) = 6 panels.
                    int iVisibleRows = (int)Math.Floor((decimal)(this.Height - m_HeaderHeight - 7) / (decimal)(m_RowHeight + 4));
                    // Panels exist for every row that fits, even when there are fewer data rows;
                    // FillGrid hides the unused ones.
                    for (int i = flowLayoutPanelGrid.Controls.Count; i < iVisibleRows; i++) {
                        this.AddControlRow();
                    }
                    for (int i = flowLayoutPanelGrid.Controls.Count - 1; i >= iVisibleRows; i--) {
                        this.RemoveControlRowAt(i);
                    }
                    // FillGrid runs first because FitGrid looks cells up by the data-row names
                    // FillGrid gives them.
                    FillGrid(null);
                    this.FitGrid();
                    this.Refresh();
                }
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// This method resizes the grid when there is a change in the number of columns in the grid
        /// </summary>
        private void ChangeNumCols(int iOldNum, int iNewNum) {
            // Brings the four column arrays, the header labels and the existing row panels from
            // iOldNum to iNewNum columns; equal counts change nothing. New columns get a Label
            // template, no alternative, a new header Label and an empty Label cell in each
            // existing panel. Removed columns have their cells and header label disposed.
            if (iNewNum > iOldNum) {
                //..Add number of required columns.
                Array.Resize(ref m_arrColTypes, iNewNum);
                Array.Resize(ref m_arrAltColTypes, iNewNum);
                Array.Resize(ref m_arrHeaders, iNewNum);
                Array.Resize(ref m_arrHeaderAlignment, iNewNum);
                for (int i = iOldNum; i < iNewNum; i++) {
                    //..Add the default control type to the list.
                    m_arrAltColTypes[i] = null;
                    // Placeholder template, replaced when Cols is assigned.
                    m_arrColTypes[i] = new System.Windows.Forms.Label();
                    //..Add the control to existing rows
                    Label cell;
                    for (int j = 0; j < flowLayoutPanelGrid.Controls.Count; j++) {
                        cell = new Label();
                        // Named with the panel index, like the cells AddControlRow makes.
                        cell.Name = "Cell_" + j.ToString() + "_" + i.ToString();
                        flowLayoutPanelGrid.Controls[j].Controls.Add(cell);
                    }
                    //..Add the corresponding header control.
                    Label header = new Label();
                    // AutoSize is off so that FitGrid's width and height assignments hold.
                    header.AutoSize = false;
                    header.Font = this.HeaderFont;
                    panelHeader.Controls.Add(header);
                }
            } else if (iNewNum < iOldNum) {
                //..Remove redundant columns.
                Array.Resize(ref m_arrColTypes, iNewNum);
                Array.Resize(ref m_arrAltColTypes, iNewNum);
                Array.Resize(ref m_arrHeaders, iNewNum);
                Array.Resize(ref m_arrHeaderAlignment, iNewNum);
                Control old;
                // Columns are removed from the last one down, and each panel's controls are found
                // by name.
                for (int i = iOldNum - 1; i >= iNewNum; i--) {
                    //..Clear the controls from the rows and dispose of them.
                    for (int j = 0; j < flowLayoutPanelGrid.Controls.Count; j++) {
                        if (flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("Cell_" + j.ToString() + "_" + i.ToString())) {
                            old = flowLayoutPanelGrid.Controls[j].Controls["Cell_" + j.ToString() + "_" + i.ToString()];
                            flowLayoutPanelGrid.Controls[j].Controls.Remove(old);
                            old.Dispose();
                        }
                        if (flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("CellAlt_" + j.ToString() + "_" + i.ToString())) {
                            old = flowLayoutPanelGrid.Controls[j].Controls["CellAlt_" + j.ToString() + "_" + i.ToString()];
                            flowLayoutPanelGrid.Controls[j].Controls.Remove(old);
                            old.Dispose();
                        }
                        if (flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("Text_" + j.ToString() + "_" + i.ToString())) {
                            old = flowLayoutPanelGrid.Controls[j].Controls["Text_" + j.ToString() + "_" + i.ToString()];
                            flowLayoutPanelGrid.Controls[j].Controls.Remove(old);
                            old.Dispose();
                        }
                    }
                    //..Clear the header controls and dispose of them.
                    old = panelHeader.Controls[i];
                    // Header labels line up with columns by index, so the label at i belongs to
                    // column i.
                    panelHeader.Controls.Remove(old);
                    old.Dispose();
                }
            }
        }
        /// <summary>
        /// This method resizes the grid rows according to the headings
        /// </summary>
        private void FitGrid() {
            // Measures every column and lays out the header, row panels, cells and scroll bars. A
            // column's width is the widest of its header text and the Cell_ and CellAlt_ controls
            // in the visible panels; spare width goes to FillCol, or is split evenly when it is
            // -1. A window handle is needed to measure; without one only the two heights are
            // reset.
            if (!m_bDraw) {
                return;
            }
            int[] arrColWidths = new int[m_arrColTypes.Length];

            m_HeaderHeight = 0;
            m_RowHeight = 0;
            //..Prevent "Cannot call CreateGraphics on a control until the window handle is created or the control is parented to another control that is visible." error if handle hasn't (yet) been created.
            if (this.IsHandleCreated && !this.Disposing) {
                Graphics gfx = this.CreateGraphics();

                int totalWidth = 0;
                for (int i = 0; i < m_arrHeaders.Length; i++) {
                    // The header text with " ." appended sets the starting width for the column
                    // and the header height.
                    SizeF sz = gfx.MeasureString(panelHeader.Controls[i].Text + " .", HeaderFont);
                    arrColWidths[i] = (int)sz.Width;
                    if ((int)sz.Height > m_HeaderHeight) {
                        m_HeaderHeight = (int)sz.Height;
                    }

                    for (int j = 0; j < flowLayoutPanelGrid.Controls.Count; j++) {
                        // Cells are found by data row, m_iTopRow + j, which is why FillGrid must
                        // have renamed them first; Text_ boxes are not measured.
                        int iRow = m_iTopRow + j;
                        for (int jj = 0; jj < 2; jj++) {
                            Control col = null;
                            Control template = null;
                            if (jj == 0 && flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("Cell_" + iRow.ToString() + "_" + i.ToString())) {
                                col = flowLayoutPanelGrid.Controls[j].Controls["Cell_" + iRow.ToString() + "_" + i.ToString()];
                                template = m_arrColTypes[i];
                            } else if (jj == 1 && flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("CellAlt_" + iRow.ToString() + "_" + i.ToString())) {
                                col = flowLayoutPanelGrid.Controls[j].Controls["CellAlt_" + iRow.ToString() + "_" + i.ToString()];
                                template = m_arrAltColTypes[i];
                            }
                            if (template != null) {
                                // Size comes from MinimumSize when either side is set, and a
                                // Label's width is still measured from its text when only the
                                // height is set. Otherwise a Label is measured and other controls
                                // keep their Size.
                                if (col.MinimumSize.Width != 0 || col.MinimumSize.Height != 0) {
                                    sz = col.MinimumSize;
                                    if (col.MinimumSize.Width == 0 && template is Label) {
                                        sz.Width = (int)Math.Ceiling(gfx.MeasureString(col.Text + " .", col.Font).Width);
                                    }
                                } else if (template is Label) {
                                    sz = gfx.MeasureString(col.Text + " .", col.Font);
                                } else {
                            sz = col.Size;
                                }
                                // A ComboBox is widened to its longest item plus " ..." so that
                                // every choice fits.
                                if (col != null && template is ComboBox) {
                                    for (int k = 0; k < ((ComboBox)(object)col).Items.Count; k++) {
                                        SizeF szItem = gfx.MeasureString(((ComboBox)(object)col).Items[k].ToString() + " ...", col.Font);
                                        if (szItem.Width > sz.Width) {
                                            sz.Width = szItem.Width;
                                        }
                                    }
                            }
                                if (sz.Width > arrColWidths[i]) {
                                    arrColWidths[i] = (int)sz.Width;
                        }
                                if ((int)sz.Height > m_RowHeight) {
                                    m_RowHeight = (int)sz.Height;
                        }
                            }
                    }
                }
                    totalWidth += arrColWidths[i];
                }

                gfx.Dispose();

                // 6 pixels of margin are added to the summed column widths.
                int totalGridWidth = totalWidth + 6;
                int cellFill = 0;
                int left = 0;

                //..Position the header panel.
                this.panelHeader.Height = m_HeaderHeight;
                // Header labels all take the header height; the grid area starts 3 pixels below
                // the header.
                for (int i = 0; i < this.panelHeader.Controls.Count; i++) {
                    this.panelHeader.Controls[i].Height = m_HeaderHeight;
                }
                //..Position the flow panel.
                this.panelFlowGrid.Top = this.panelHeader.Height + 3;
                //..Position the vertical scrollbar panel.
                this.vScrollBar.Top = this.panelHeader.Height + 3;
                //..Position the grid panel.
                Size szGrid = new Size(totalGridWidth + cellFill, this.flowLayoutPanelGrid.Controls.Count * (m_RowHeight + 4));
                // Row panels are stacked by hand at row height plus 4, since flowLayoutPanelGrid
                // is a plain Panel.
                for (int i = 0; i < this.flowLayoutPanelGrid.Controls.Count; i++) {
                    this.flowLayoutPanelGrid.Controls[i].Top = (i * (m_RowHeight + 4)) + 1;
                }

                bool bHScroll;
                bool bVScroll;

                //..Position the horizontal scrollbar panel.
                if (bHScroll = this.Width < szGrid.Width) {
                    // A horizontal bar is needed when the columns are wider than the control, and
                    // its height comes out of the grid area.
                    this.panelFlowGrid.Height = this.Height - this.panelFlowGrid.Top - this.hScrollBar.Height;
                } else {
                    this.panelFlowGrid.Height = this.Height - this.panelFlowGrid.Top;
                }

                // A vertical bar is needed when there are more data rows than panels, and its
                // width comes out of the grid area.
                if (bVScroll = m_listRowData.Count > this.flowLayoutPanelGrid.Controls.Count) {
                    this.panelFlowGrid.Width = this.Width - this.vScrollBar.Width;
                } else {
                    this.panelFlowGrid.Width = this.Width;
                }


                // Each bar can force the other, because a vertical bar narrows the area enough to
                // need a horizontal one, and the reverse. Example: width 200, grid 190 and a
                // 17-pixel vertical bar give 200 < 207, so the horizontal bar is shown too.
                if (!bHScroll) {
                    if (bVScroll && this.Width < szGrid.Width + this.vScrollBar.Width) {
                        this.panelFlowGrid.Height = this.Height - this.panelFlowGrid.Top - this.hScrollBar.Height;
                        bHScroll = true;
                    } else {
                        this.panelFlowGrid.Height = this.Height - this.panelFlowGrid.Top;
                    }
                }
                if (!bVScroll) {
                    if (bHScroll && this.Height - this.panelFlowGrid.Top < szGrid.Height + this.hScrollBar.Height) {
                        this.panelFlowGrid.Width = this.Width - this.vScrollBar.Width;
                        bVScroll = true;
                    } else {
                        this.panelFlowGrid.Width = this.Width;
                    }
                }


                //..Calculate where to fill the grid - if screen isn't wide enough for all columns, grid won't be filled.
                if (totalGridWidth < this.Width) {
                    // Spare width is what the control has beyond the grid, less the vertical bar
                    // when it is shown, and never below 0.
                    cellFill = this.Width - totalGridWidth;
                }
                if (bVScroll) {
                    cellFill -= this.vScrollBar.Width;
                }
                if (cellFill < 0) {
                    cellFill = 0;
                }

                //..Position the cell grid panel.
                this.panelHeader.Width = totalWidth + cellFill;
                // The grid panel keeps the 6-pixel margin; the header does not.
                this.flowLayoutPanelGrid.Width = totalGridWidth + cellFill;
                this.flowLayoutPanelGrid.Height = szGrid.Height;
                this.vScrollBar.Visible = bVScroll;
                if (bVScroll) {
                    this.vScrollBar.Height = (this.panelFlowGrid.Height - 4);
                    this.vScrollBar.Minimum = 0;
                    // With Maximum at RowCount-1 and LargeChange equal to the panel count, the
                    // largest value a user can scroll to is RowCount minus the panel count, so the
                    // last page is full. Example: 20 rows and 6 panels allow top rows 0 to 14.
                    this.vScrollBar.Maximum = m_listRowData.Count - 1;
                    this.vScrollBar.SmallChange = 1;
                    this.vScrollBar.LargeChange = this.flowLayoutPanelGrid.Controls.Count;
                }
                this.hScrollBar.Visible = bHScroll;
                // The horizontal range is in pixels: Maximum is the grid width and LargeChange the
                // visible width, so the largest reachable value brings the grid's right edge into
                // view.
                if (bHScroll) {
                    this.hScrollBar.Width = this.panelFlowGrid.Width - 4; ;
                    this.hScrollBar.Minimum = 0;
                    this.hScrollBar.Maximum = flowLayoutPanelGrid.Width;
                    this.hScrollBar.SmallChange = 1;
                    this.hScrollBar.LargeChange = this.panelFlowGrid.Width;
                }
                // When the grid is taller than its container and its bottom is above the
                // container's bottom, it is moved down so the two bottoms meet.
                if (this.flowLayoutPanelGrid.Top + this.flowLayoutPanelGrid.Height < this.panelFlowGrid.Height) {///..snap to bottom on resize.
                    if (this.panelFlowGrid.Height - this.flowLayoutPanelGrid.Height <= 0) {
                        this.flowLayoutPanelGrid.Top = this.panelFlowGrid.Height - this.flowLayoutPanelGrid.Height;
                    }
                }
                // A grid at or below the top is pinned to 0, and the vertical bar is synced to
                // m_iTopRow, capped at its Maximum. Vertical scrolling never moves the grid
                // itself; it changes m_iTopRow.
                if (this.flowLayoutPanelGrid.Top >= 0) {
                    if (this.flowLayoutPanelGrid.Top != 0) {
                        this.flowLayoutPanelGrid.Top = 0;
                    }
                    if (this.vScrollBar.Minimum <= 0 && this.vScrollBar.Maximum >= 0) {
                        this.vScrollBar.Value = Math.Min(m_iTopRow, this.vScrollBar.Maximum);
                    }
                } else if (!bVScroll) {
                    this.flowLayoutPanelGrid.Top = 0;
                }
                // The same snapping is done horizontally. Here the grid's Left is what OnHScroll
                // moves, so a reset to 0 also resets the horizontal bar.
                if (this.flowLayoutPanelGrid.Left + this.flowLayoutPanelGrid.Width < this.panelFlowGrid.Width) {///..snap to left on resize.
                    if (this.panelFlowGrid.Width - this.flowLayoutPanelGrid.Width <= 0) {
                        this.flowLayoutPanelGrid.Left = this.panelFlowGrid.Width - this.flowLayoutPanelGrid.Width;
                    }
                }
                if (this.flowLayoutPanelGrid.Left >= 0) {
                    if (this.flowLayoutPanelGrid.Left != 0) {
                        this.flowLayoutPanelGrid.Left = 0;
                    }
                    if (this.hScrollBar.Minimum <= 0 && this.hScrollBar.Maximum >= 0) {
                        this.hScrollBar.Value = 0;
                    }
                } else if (!bHScroll) {
                    this.flowLayoutPanelGrid.Left = 0;
                }
                // The header follows the grid's horizontal offset.
                this.panelHeader.Left = this.flowLayoutPanelGrid.Left;
                // Every panel spans all columns plus the spare width, which is computed before the
                // 16-pixel gaps below are taken from it.
                for (int i = 0; i < flowLayoutPanelGrid.Controls.Count; i++) {
                    flowLayoutPanelGrid.Controls[i].Size = new System.Drawing.Size(totalWidth + cellFill, m_RowHeight + 4);
                }
                for (int i = 0; i < m_arrHeaders.Length; i++) {
                    // Each column whose main template, and its alternative when there is one, is
                    // neither a Label nor a Button gets a 16-pixel gap to its left, so that gap is
                    // first taken from the spare width. Example: spare 114 and two such columns
                    // leave 82.
                    if (!(
                            m_arrColTypes[i]  is Label  ||
                            m_arrColTypes[i] is Button
                        ) && (
                            m_arrAltColTypes[i] == null  ||
                            !(m_arrAltColTypes[i] is Label  ||
                            m_arrAltColTypes[i] is Button)
                    )) {
                        cellFill -= 16;
                    }
                }
                if (cellFill < 0) {
                    cellFill = 0;
                }
                for (int i = 0; i < m_arrHeaders.Length; i++) {
                    if (!(
                            m_arrColTypes[i] is Label ||
                            m_arrColTypes[i] is Button
                        ) && (
                            m_arrAltColTypes[i] == null ||
                            !(m_arrAltColTypes[i] is Label ||
                            m_arrAltColTypes[i] is Button)
                    )) {
                        // The gap is added before the column's position is used, matching the
                        // width taken from the spare.
                        left += 16;
                    }
                    // Column width is the measured width plus the spare width for the fill column,
                    // or an equal share when FillCol is -1. Example: spare 82 over 3 columns with
                    // FillCol -1 adds 27 to each; with FillCol 2, column 2 gets all 82. The
                    // template's Size is set too, so new panels and the resize pass use it.
                    m_arrColTypes[i].Size = new Size(arrColWidths[i] + (i == m_iFillCol ? cellFill : (m_iFillCol == -1 && m_arrHeaders.Length > 0) ? cellFill / m_arrHeaders.Length : 0), this.m_RowHeight);
                    if (m_arrAltColTypes[i] != null) {
                        m_arrAltColTypes[i].Size = m_arrColTypes[i].Size;
                    }
                    this.panelHeader.Controls[i].Left = left;
                    this.panelHeader.Controls[i].Width = arrColWidths[i] + (i == m_iFillCol ? cellFill : (m_iFillCol == -1 && m_arrHeaders.Length > 0) ? cellFill / m_arrHeaders.Length : 0);
                    for (int j = 0; j < flowLayoutPanelGrid.Controls.Count; j++) {
                        int iRow = m_iTopRow + j;
                        // The Cell_, CellAlt_ and Text_ controls of this column all get the same
                        // box.
                        for (int jj = 0; jj < 3; jj++) {
                            Control col = null;
                            if (jj == 0 && flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("Cell_" + iRow.ToString() + "_" + i.ToString())) {
                                col = flowLayoutPanelGrid.Controls[j].Controls["Cell_" + iRow.ToString() + "_" + i.ToString()];
                            } else if (jj == 1 && flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("CellAlt_" + iRow.ToString() + "_" + i.ToString())) {
                                col = flowLayoutPanelGrid.Controls[j].Controls["CellAlt_" + iRow.ToString() + "_" + i.ToString()];
                            } else if (jj == 2 && flowLayoutPanelGrid.Controls[j].Controls.ContainsKey("Text_" + iRow.ToString() + "_" + i.ToString())) {
                                col = flowLayoutPanelGrid.Controls[j].Controls["Text_" + iRow.ToString() + "_" + i.ToString()];
                            }
                            if (col != null) {
                                // Vertical offsets within the row are 0 for Labels, 2 for Buttons
                                // and 3 for other controls.
                                if (col is Label) {
                                    col.Top = 0;
                                } else if (col is Button) {
                                    col.Top = 2;
                                } else {
                                    col.Top = 3;
                                }
                                col.Height = m_RowHeight;
                                col.Left = left;
                                col.Width = arrColWidths[i] + (i == m_iFillCol ? cellFill : (m_iFillCol == -1) ? cellFill / m_arrHeaders.Length : 0);
                            }
                        }
                    }
                    // Advances to the next column's left edge by the same width.
                    left += arrColWidths[i] + (i == m_iFillCol ? cellFill : (m_iFillCol == -1) ? cellFill / m_arrHeaders.Length : 0);
                }
            }
        }

        /// <summary>
        /// Gets the virtual size of the datagridview understudy
        /// </summary>
        public System.Drawing.Size VirtualSize {
            // Measures the size the whole grid would need to show every row at once, using the
            // templates and the proxies' text and items instead of panel controls. As a side
            // effect it overwrites the stored header and row heights.
            get {
                Size szGrid = new Size();
                int[] arrColWidths = new int[m_arrColTypes.Length];

                m_HeaderHeight = 0;
                m_RowHeight = 0;
                int totalWidth = 0;
                //..Prevent "Cannot call CreateGraphics on a control until the window handle is created or the control is parented to another control that is visible." error if handle hasn't (yet) been created.
                if (this.IsHandleCreated && !this.Disposing) {
                    using (Graphics gfx = this.CreateGraphics()) {
                        for (int i = 0; i < m_arrHeaders.Length; i++) {
                            SizeF sz = gfx.MeasureString(panelHeader.Controls[i].Text + " .", HeaderFont);
                            arrColWidths[i] = (int)sz.Width;
                            if ((int)sz.Height > m_HeaderHeight) {
                                m_HeaderHeight = (int)sz.Height;
                            }
                            foreach (GridRow row in m_listRowData.Values) {
                                Control col = m_arrColTypes[i];
                                // A row that uses its alternative control is measured with the
                                // alternative template.
                                if (row.Controls[i].UseAltControl) {
                                    col = m_arrAltColTypes[i];
                                }
                                if (col.MinimumSize.Width != 0 || col.MinimumSize.Height != 0) {
                                    sz = col.MinimumSize;
                                    if (col.MinimumSize.Width == 0 && col is Label) {
                                        sz.Width = (int)Math.Ceiling(gfx.MeasureString(row.Controls[i].Text + " .", col.Font).Width);
                                    }
                                } else if (col is Label) {
                                    sz = gfx.MeasureString(row.Controls[i].Text + " .", col.Font);
                                } else {
                                sz = col.Size;
                                }
                                // A ComboBox column is widened to the longest of the row's own
                                // items.
                                if (col is ComboBox) {
                                    for (int n = 0; n < row.Controls[i].Items.Length; n++) {
                                        SizeF szItem = gfx.MeasureString(row.Controls[i].Items[n].ToString() + " ...", col.Font);
                                        if (szItem.Width > sz.Width) {
                                            sz.Width = szItem.Width;
                                        }
                                    }
                                }
                                if (sz.Width > arrColWidths[i]) {
                                    arrColWidths[i] = (int)sz.Width;
                                }
                                if ((int)sz.Height > m_RowHeight) {
                                    m_RowHeight = (int)sz.Height;
                                }
                            }
                            totalWidth += arrColWidths[i];
                        }
                    }
                }
                // The width adds the grid's current horizontal offset and the 6-pixel margin. The
                // height adds the header, a 4-pixel margin and each row's height plus 4. Example:
                // header 15, top 0 and 10 rows of height 20 give 15 + 0 + 4 + 240 = 259.
                szGrid.Width = this.flowLayoutPanelGrid.Left + totalWidth + 6;
                szGrid.Height = m_HeaderHeight + this.flowLayoutPanelGrid.Top + 4 + m_listRowData.Count * (m_RowHeight + 4);
                return szGrid;
            }
        }

        /// <summary>
        /// Gets/Sets the height of the header in the datagridview
        /// </summary>
        public int HeaderHeight {
            get {
                return m_HeaderHeight;
            }
            // Stored directly, but replaced the next time the grid is measured.
            set {
                m_HeaderHeight = value;
            }
        }

        /// <summary>
        /// Gets/Sets the height of the rows in the datagridview
        /// </summary>
        public int RowHeight {
            get {
                return m_RowHeight;
            }
            // Stored directly, but replaced the next time the grid is measured.
            set {
                m_RowHeight = value;
            }
        }

        /// <summary>
        /// Copies the attributes of a control
        /// </summary>
        /// <param name="template">return object is copied</param>
        /// <returns>The object which has been assigned with the same properities as the template control</returns>
        private Control CopyControl(Control template) {
            // Creates a new control of the template's type and copies its state. Items of any
            // ObjectCollection property are added, and every other readable and writable property
            // except WindowTarget is copied where the clone's value differs.
            Control objControl = null;
            // The template's type needs a public parameterless constructor.
            objControl = (Control)Activator.CreateInstance(template.GetType());
            List<KeyValuePair<PropertyInfo, object[]>> lpi = null;
            // The property list is built once per template instance and cached, so an item
            // snapshot taken here stays fixed for that template.
            if (!mapTemplateProperties.TryGetValue(template, out lpi)) {
                lpi = new List<KeyValuePair<PropertyInfo, object[]>>();
                foreach (PropertyInfo pi in template.GetType().GetProperties()) {
                    // Item collections are matched by type name and snapshotted through their
                    // Count and Item members.
                    if (pi.PropertyType.Name == "ObjectCollection") {
                        object objValue = pi.GetGetMethod().Invoke(template, null);

                        PropertyInfo subProp = objValue.GetType().GetProperty("Item");
                        int iItems = (int)objValue.GetType().GetProperty("Count").GetGetMethod().Invoke(objValue, null);
                        object[] arrItems = new object[iItems];
                        for (int j = 0; j < iItems; j++) {
                            arrItems[j] = subProp.GetGetMethod().Invoke(objValue, new object[] { j });
                        }
                        lpi.Add(new KeyValuePair<PropertyInfo, object[]>(pi, arrItems));
                    } else if (pi.Name != "WindowTarget" && pi.CanRead && pi.CanWrite) {
                        try {
                            lpi.Add(new KeyValuePair<PropertyInfo, object[]>(pi, new object[] { pi.GetGetMethod().Invoke(template, null) }));
                        } catch (Exception) {//..ignore
                        }
                    }
                }
                mapTemplateProperties.Add(template, lpi);
            }
            foreach(KeyValuePair<PropertyInfo, object[]> pi in lpi) {
                // Snapshot items are added to the clone's own collection.
                if (pi.Key.PropertyType.Name == "ObjectCollection") {
                    object objValue = pi.Key.GetGetMethod().Invoke(objControl, null);
                    MethodInfo subProp = objValue.GetType().GetMethod("Add");
                    for (int j = 0; j < pi.Value.Length; j++) {
                        subProp.Invoke(objValue, new object[] { pi.Value[j] });
                    }
                } else {
                    try {
                        object valueTemplate = pi.Key.GetGetMethod().Invoke(template, null);
                        // Plain properties are read again from the template, so current values are
                        // copied. The cached value only decides whether the property is copied at
                        // all, and one that was null when cached is skipped. Any failure is
                        // ignored so the rest still copy.
                        if (pi.Value[0] != null && !valueTemplate.Equals(pi.Key.GetGetMethod().Invoke(objControl, null))) {
                            pi.Key.GetSetMethod().Invoke(objControl, new object[] { valueTemplate });
                        }
                    } catch (Exception) {//..ignore
                    }
                }
            }
            return objControl;
        }
        /// <summary>
        /// The event delegate for the vertical scroll bar.
        /// </summary>
        /// <param name="sender">The object sending </param>
        /// <param name="e">The arguments for the vertical scroll bar event</param>
        private void OnVScroll(object sender, ScrollEventArgs e) {
            try {
                // The bar's value is the first data row to show; FillGrid redraws without
                // re-measuring the columns.
                this.m_iTopRow = e.NewValue;
                this.FillGrid(null);
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// The event delegate for the horizontal scroll bar.
        /// </summary>
        /// <param name="sender">The object sending </param>
        /// <param name="e">The arguments for the horizontal scroll bar event</param>
        private void OnHScroll(object sender, ScrollEventArgs e) {
            try {
                // Horizontal scrolling moves the grid and the header left by the bar's value
                // instead of redrawing.
                this.flowLayoutPanelGrid.Left = -e.NewValue;
                this.panelHeader.Left = this.flowLayoutPanelGrid.Left;
            } catch (System.Exception ex) {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// This method supends all the draw operations related to the GridUsingFlow
        /// </summary>
        public new void SuspendLayout() {
            // Hides Control.SuspendLayout with new, so only calls through a GridUsingFlow
            // reference also stop FillGrid and FitGrid; calls through a Control reference reach
            // only the base method.
            m_bDraw = false;
            base.SuspendLayout();
        }
        /// <summary>
        /// This method resumes the suspended draw operations related to the GridUsingFlow
        /// </summary>
        public new void ResumeLayout() {
            // Resumes and redraws.
            ResumeLayout(true);
        }
        /// <summary>
        /// This method resumes the suspended draw operations related to the GridUsingFlow
        /// </summary>
        /// <param name="bApply"> Indicates all the required resizing to be done.</param>
        public new void ResumeLayout(bool bApply) {
            // Drawing is re-enabled before the base call and the redraw. With bApply the grid is
            // refilled and measured again, and it is repainted in either case.
            m_bDraw = true;
            base.ResumeLayout(bApply);
            if (bApply) {
                FillGrid(null);
                FitGrid();
            }
            this.Refresh();
        }
        
        /// <summary>
        /// This method defines the functionality when invoked.
        /// </summary>
        /// <param name="sender">An object sending the event</param>
        /// <param name="e">Gets related event arguments</param>
        private void OnCtlMouseLeave(object sender, System.EventArgs e) {
            // Re-raises MouseLeave from the inner panels as the grid's own event.
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// This method defines the functionality when the mouse is 
        /// down.
        /// </summary>
        /// <param name="sender">An object sending the event</param>
        /// <param name="e">Gets the related event arguments</param>
        private void OnCtlMouseDown(object sender, MouseEventArgs e) {
            // Re-raises MouseDown from the inner panels as the grid's own event; coordinates stay
            // relative to the panel that received it.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// This method defines the functionality when the mouse button is
        /// released. 
        /// </summary>
        /// <param name="sender">An object sending the event</param>
        /// <param name="e">Gets the related event arguments</param>
        private void OnCtlMouseUp(object sender, MouseEventArgs e) {
            // Re-raises MouseUp from the inner panels as the grid's own event, with the panel's
            // coordinates.
            base.OnMouseUp(e);
        }
        #endregion Private Methods v2.1.6.5

        #region Disposal v2.1.6.5
        /// <summary>
        /// Clears the template cache and disposes the component container only when disposing
        /// managed resources with a container present; base disposal then disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                this.mapTemplateProperties.Clear();
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Disposal v2.1.6.5

        #region Intialization v2.1.6.5
        private System.ComponentModel.IContainer components;
        private Panel panelHeader;
        private Panel panelFlowGrid;
        private HScrollBar hScrollBar;
        private VScrollBar vScrollBar;
        /// <summary>
        /// A plain Panel; the row panels inside it are positioned by FitGrid, not by a layout
        /// engine.
        /// </summary>
        private Panel flowLayoutPanelGrid;

        /// <summary>
        /// Places the header panel at the top, the scrolling area below it holding
        /// flowLayoutPanelGrid, and the two scroll bars, and wires the scroll and mouse forwarding
        /// handlers. The sizes here are starting values that FitGrid replaces.
        /// </summary>
        private void InitializeComponent() {
            this.panelHeader = new Panel();
            this.panelFlowGrid = new Panel();
            this.flowLayoutPanelGrid = new Panel();
            this.hScrollBar = new HScrollBar();
            this.vScrollBar = new VScrollBar();
            this.panelFlowGrid.SuspendLayout();
            this.SuspendLayout();
            //
            // panelHeader
            //
            this.panelHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(183, 28);
            this.panelHeader.TabIndex = 0;
            this.panelHeader.MouseDown += new MouseEventHandler(OnCtlMouseDown);
            this.panelHeader.MouseLeave += new EventHandler(OnCtlMouseLeave);
            this.panelHeader.MouseUp += new MouseEventHandler(OnCtlMouseUp);
            //
            // panelFlowGrid
            //
            this.panelFlowGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelFlowGrid.Controls.Add(this.flowLayoutPanelGrid);
            this.panelFlowGrid.Location = new System.Drawing.Point(0, 28);
            this.panelFlowGrid.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.panelFlowGrid.Name = "panelFlowGrid";
            this.panelFlowGrid.Size = new System.Drawing.Size(166, 125);
            this.panelFlowGrid.TabIndex = 1;
            this.panelFlowGrid.MouseDown += new MouseEventHandler(OnCtlMouseDown);
            this.panelFlowGrid.MouseLeave += new EventHandler(OnCtlMouseLeave);
            this.panelFlowGrid.MouseUp += new MouseEventHandler(OnCtlMouseUp);
            //
            // flowLayoutPanelGrid
            //
            this.flowLayoutPanelGrid.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanelGrid.Name = "flowLayoutPanelGrid";
            this.flowLayoutPanelGrid.Size = new System.Drawing.Size(166, 125);
            this.flowLayoutPanelGrid.TabIndex = 2;
            this.flowLayoutPanelGrid.MouseDown += new MouseEventHandler(OnCtlMouseDown);
            this.flowLayoutPanelGrid.MouseLeave += new EventHandler(OnCtlMouseLeave);
            this.flowLayoutPanelGrid.MouseUp += new MouseEventHandler(OnCtlMouseUp);
            // 
            // hScrollBar
            // 
            this.hScrollBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.hScrollBar.Location = new System.Drawing.Point(0, 153);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(166, 17);
            this.hScrollBar.TabIndex = 0;
            this.hScrollBar.Scroll += new ScrollEventHandler(OnHScroll);
            //
            // vScrollBar
            //
            this.vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.vScrollBar.Location = new System.Drawing.Point(166, 28);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 125);
            this.vScrollBar.TabIndex = 2;
            this.vScrollBar.Scroll += new ScrollEventHandler(OnVScroll);
            //
            // GridUsingFlow
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.hScrollBar);
            this.Controls.Add(this.panelFlowGrid);
            this.Controls.Add(this.panelHeader);
            this.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.Name = "GridUsingFlow";
            this.Size = new System.Drawing.Size(183, 170);
            this.panelFlowGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Intialization v2.1.6.5
    }
}
