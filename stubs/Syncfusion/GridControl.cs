// Stand-in for the Syncfusion GridControl: an editable grid that keeps what is typed. Cells are
// addressed [row, col] with the header row 0 and column 0 as row header; rows 1..RowCount hold data.
// Every change of a cell (typed or set in code) raises CellsChanged. The cells are shown in a
// DataGridView; a value typed there is written to the cell.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private readonly List<GridStyleInfo[]> m_Rows = new List<GridStyleInfo[]>();
        private readonly DataGridView m_View;
        private int m_ColCount;
        private bool m_Showing;
        private bool m_ShowPending;

        public GridControl()
        {
            BaseStylesMap = new GridBaseStylesMap();
            ColWidthEntries = new List<GridColWidth>();
            RowHeightEntries = new List<GridRowHeight>();
            ColStyles = new GridColStyles(this);
            Rows = new GridRows(this);
            Selections = new GridSelections();
            CurrentCell = new GridCurrentCell(this);
            m_Rows.Add(new GridStyleInfo[0]);
            m_View = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Name = "m_View",
            };
            m_View.CellValueChanged += OnViewCellValueChanged;
            m_View.CellClick += OnViewCellClick;
            m_View.SelectionChanged += OnViewSelectionChanged;
            m_View.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (m_View.CurrentCell is DataGridViewComboBoxCell)
                    m_View.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            Controls.Add(m_View);
        }

        public event GridCellsChangedEventHandler CellsChanged;
        public event GridCellClickEventHandler CellClick;
        public event GridSelectionChangedEventHandler SelectionChanged;
        public event EventHandler CurrentCellEditingComplete;

        public GridSelectionFlags AllowSelection { get; set; }
        public GridBaseStylesMap BaseStylesMap { get; private set; }
        public List<GridColWidth> ColWidthEntries { get; private set; }
        public List<GridRowHeight> RowHeightEntries { get; private set; }
        public int DefaultColWidth { get; set; }
        public GridSerializeCellsBehavior SerializeCellsBehavior { get; set; }
        public bool SmartSizeBox { get; set; }
        public bool ThemesEnabled { get; set; }
        public bool UseRightToLeftCompatibleTextBox { get; set; }
        public GridColStyles ColStyles { get; private set; }
        public GridRows Rows { get; private set; }
        public GridSelections Selections { get; private set; }
        public GridCurrentCell CurrentCell { get; private set; }
        /// <summary>The grid the cells are shown in.</summary>
        public DataGridView View { get { return m_View; } }

        public int ColCount
        {
            get { return m_ColCount; }
            set
            {
                m_ColCount = value;
                for (int i = 0; i < m_Rows.Count; i++)
                {
                    GridStyleInfo[] row = m_Rows[i];
                    Array.Resize(ref row, value + 1);
                    m_Rows[i] = row;
                }
                ShowLater();
            }
        }

        /// <summary>The number of data rows (below the header row 0).</summary>
        public int RowCount
        {
            get { return m_Rows.Count - 1; }
            set
            {
                while (m_Rows.Count - 1 > Math.Max(0, value))
                    m_Rows.RemoveAt(m_Rows.Count - 1);
                while (m_Rows.Count - 1 < value)
                    m_Rows.Add(new GridStyleInfo[m_ColCount + 1]);
                ShowLater();
            }
        }

        /// <summary>The cell's style; a cell below the last row is a detached empty one.</summary>
        public GridStyleInfo this[int rowIndex, int colIndex]
        {
            get
            {
                if (rowIndex < 0 || rowIndex >= m_Rows.Count || colIndex < 0 || colIndex > m_ColCount)
                    return new GridStyleInfo();
                GridStyleInfo style = m_Rows[rowIndex][colIndex];
                if (style == null)
                {
                    style = new GridStyleInfo();
                    style.Changed += (s, e) => OnCellChanged(style, colIndex);
                    m_Rows[rowIndex][colIndex] = style;
                }
                return style;
            }
        }

        /// <summary>Empties every cell (with its style) below the header.</summary>
        public void Clear(bool clearStyles)
        {
            for (int i = 1; i < m_Rows.Count; i++)
                m_Rows[i] = new GridStyleInfo[m_ColCount + 1];
            ShowLater();
        }

        /// <summary>Ends an edit of the shown grid: the typed value goes to the cell.</summary>
        public void EndEdit()
        {
            if (m_View.IsCurrentCellInEditMode)
                m_View.EndEdit();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { ShowLater(); }

        internal void InsertRows(int rowIndex, int count)
        {
            for (int i = 0; i < count; i++)
                m_Rows.Insert(Math.Min(rowIndex, m_Rows.Count), new GridStyleInfo[m_ColCount + 1]);
            ShowLater();
        }

        internal void RemoveRows(int fromIndex, int toIndex)
        {
            for (int i = Math.Min(toIndex, m_Rows.Count - 1); i >= Math.Max(1, fromIndex); i--)
                m_Rows.RemoveAt(i);
            ShowLater();
        }

        private void OnCellChanged(GridStyleInfo style, int colIndex)
        {
            int rowIndex = m_Rows.FindIndex(r => r.Contains(style));
            CellsChanged?.Invoke(this, new GridCellsChangedEventArgs(rowIndex, colIndex));
            ShowLater();
        }

        private void ShowLater()
        {
            if (m_Showing || m_ShowPending)
                return;
            if (IsHandleCreated)
            {
                m_ShowPending = true;
                BeginInvoke((Action)Show);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Show();
        }

        /// <summary>Shows the cells in the view.</summary>
        private void Show()
        {
            m_ShowPending = false;
            m_Showing = true;
            try
            {
                m_View.Rows.Clear();
                m_View.Columns.Clear();
                for (int col = 0; col <= m_ColCount; col++)
                {
                    var width = ColWidthEntries.FirstOrDefault(w => w.Index == col);
                    m_View.Columns.Add(new DataGridViewTextBoxColumn
                    {
                        HeaderText = this[0, col].Text,
                        Width = width != null ? width.Width : DefaultColWidth > 0 ? DefaultColWidth : 100,
                        ReadOnly = col == 0 || !ColStyles[col].Enabled,
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                    });
                }
                for (int row = 1; row < m_Rows.Count; row++)
                {
                    int index = m_View.Rows.Add();
                    m_View.Rows[index].Cells[0].Value = row.ToString();
                    for (int col = 1; col <= m_ColCount; col++)
                    {
                        GridStyleInfo style = this[row, col];
                        if (style.ChoiceList != null)
                        {
                            var combo = new DataGridViewComboBoxCell();
                            foreach (string choice in style.ChoiceList)
                                combo.Items.Add(choice);
                            m_View.Rows[index].Cells[col] = combo;
                        }
                        m_View.Rows[index].Cells[col].Value = style.Text;
                    }
                }
            }
            finally
            {
                m_Showing = false;
            }
        }

        private void OnViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Showing || e.RowIndex < 0 || e.ColumnIndex < 1)
                return;
            CurrentCell.MoveTo(e.RowIndex + 1, e.ColumnIndex);
            m_Showing = true;
            try
            {
                this[e.RowIndex + 1, e.ColumnIndex].Text = Convert.ToString(m_View.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
            finally
            {
                m_Showing = false;
            }
            CurrentCell.IsModified = true;
            CurrentCellEditingComplete?.Invoke(this, EventArgs.Empty);
        }

        private void OnViewCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                CurrentCell.MoveTo(e.RowIndex + 1, Math.Max(0, e.ColumnIndex));
            var args = new GridCellClickEventArgs(e.RowIndex + 1, e.ColumnIndex);
            CellClick?.Invoke(this, args);
        }

        private void OnViewSelectionChanged(object sender, EventArgs e)
        {
            if (m_Showing)
                return;
            Selections.Clear();
            foreach (DataGridViewRow row in m_View.SelectedRows)
                Selections.Add(GridRangeInfo.Row(row.Index + 1));
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }
    }

    public class GridColStyles
    {
        private readonly GridControl m_Grid;
        private readonly Dictionary<int, GridStyleInfo> m_Styles = new Dictionary<int, GridStyleInfo>();

        internal GridColStyles(GridControl grid)
        {
            m_Grid = grid;
        }

        public GridStyleInfo this[int colIndex]
        {
            get
            {
                GridStyleInfo style;
                if (!m_Styles.TryGetValue(colIndex, out style))
                    m_Styles.Add(colIndex, style = new GridStyleInfo());
                return style;
            }
        }
    }

    public class GridRows
    {
        private readonly GridControl m_Grid;

        internal GridRows(GridControl grid)
        {
            m_Grid = grid;
        }

        /// <summary>Inserts empty rows before the row.</summary>
        public void InsertRange(int rowIndex, int count)
        {
            m_Grid.InsertRows(rowIndex, count);
        }

        /// <summary>Removes the rows from..to (both included).</summary>
        public void RemoveRange(int fromIndex, int toIndex)
        {
            m_Grid.RemoveRows(fromIndex, toIndex);
        }
    }

    public class GridSelections : List<GridRangeInfo> { }

    public class GridCurrentCell
    {
        private readonly GridControl m_Grid;

        internal GridCurrentCell(GridControl grid)
        {
            m_Grid = grid;
            RowIndex = -1;
            ColIndex = -1;
        }

        public bool HasCurrentCell { get { return RowIndex >= 0; } }
        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public bool IsModified { get; set; }

        public void MoveTo(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            IsModified = false;
        }

        /// <summary>Starts editing the current cell in the shown grid.</summary>
        public void BeginEdit()
        {
            DataGridView view = m_Grid.View;
            if (view.IsHandleCreated && RowIndex >= 1 && RowIndex <= view.Rows.Count && ColIndex >= 0 && ColIndex < view.Columns.Count)
            {
                view.CurrentCell = view.Rows[RowIndex - 1].Cells[ColIndex];
                view.BeginEdit(true);
            }
        }
    }
}
