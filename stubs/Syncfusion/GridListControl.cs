// Stand-in for the Syncfusion GridListControl: a list of the bound items' public properties as
// columns under a header row. Cells are addressed [row, col] as in the grid: header row 0, items from
// row 1, column 0 the (hidden) row header, the properties from column 1. Before a cell is shown the
// grid raises QueryCellInfo with the cell's style (text, tip, wrap), which the handler may change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum ColorStyles { Default, Office2007, Office2010 }

    public enum GridVisualStyles { Default, SystemTheme, Office2007Blue }
}

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridScrollbarMode { Disabled, Enabled, Automatic, Shared }

    public class GridQueryCellInfoEventArgs : EventArgs
    {
        public GridQueryCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
        public GridStyleInfo Style { get; private set; }
    }

    public class GridRowColSizeChangedEventArgs : EventArgs
    {
        public GridRowColSizeChangedEventArgs(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }

    public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);
    public delegate void GridRowColSizeChangedEventHandler(object sender, GridRowColSizeChangedEventArgs e);

    public class GridListProperties
    {
        public Color BackgroundColor { get; set; }
        public bool MarkColHeader { get; set; }
        public bool MarkRowHeader { get; set; }
    }

    public class GridListControl : UserControl, ISupportInitialize
    {
        private readonly DataGridView m_View;
        private readonly List<PropertyInfo> m_Columns = new List<PropertyInfo>();
        private IList m_Items = new object[0];
        private object m_DataSource;

        public GridListControl()
        {
            m_View = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Name = "m_View",
            };
            Grid = new GridListGrid(this);
            Properties = new GridListProperties();
            Controls.Add(m_View);
        }

        public GridListGrid Grid { get; private set; }
        public GridListProperties Properties { get; private set; }
        public DataGridView View { get { return m_View; } }
        public bool AutoSizeColumns { get; set; }
        public bool FillLastColumn { get; set; }
        public ColorStyles ColorStyles { get; set; }
        public GridVisualStyles GridVisualStyles { get; set; }
        public int ItemHeight { get; set; }
        public bool MultiColumn { get; set; }
        public bool ThemesEnabled { get; set; }
        public int TopIndex { get; set; }
        public int SelectedIndex { get; set; }

        /// <summary>The items (a list); each public property is a column (only the first unless MultiColumn).</summary>
        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                m_DataSource = value;
                m_Items = value as IList ?? (value as IEnumerable)?.Cast<object>().ToList() ?? (IList)new object[0];
                Type itemType = m_Items.Cast<object>().Select(i => i.GetType()).FirstOrDefault()
                    ?? value?.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
                m_Columns.Clear();
                if (itemType != null)
                    m_Columns.AddRange(itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0).Take(MultiColumn ? int.MaxValue : 1));
                Refill();
            }
        }

        /// <summary>The text of a cell as shown ([0, col] is the header).</summary>
        public string GetCellText(int rowIndex, int colIndex)
        {
            if (rowIndex == 0)
                return m_View.Columns[colIndex - 1].HeaderText;
            return Convert.ToString(m_View.Rows[rowIndex - 1].Cells[colIndex - 1].Value);
        }

        public void BeginInit() { }

        public void EndInit() { Refill(); }

        internal void Refill()
        {
            m_View.Rows.Clear();
            m_View.Columns.Clear();
            for (int col = 1; col <= m_Columns.Count; col++)
            {
                GridStyleInfo header = Query(0, col, m_Columns[col - 1].Name);
                int width;
                var column = new DataGridViewTextBoxColumn { Name = m_Columns[col - 1].Name, HeaderText = header.Text };
                column.HeaderCell.Style.WrapMode = Grid.BaseStylesMap["Column Header"].StyleInfo.WrapText ? DataGridViewTriState.True : DataGridViewTriState.False;
                if (Grid.ColWidths.TryGetValue(col, out width))
                    column.Width = width;
                if (FillLastColumn && col == m_Columns.Count)
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                m_View.Columns.Add(column);
            }
            for (int row = 1; row <= m_Items.Count; row++)
            {
                int index = m_View.Rows.Add();
                for (int col = 1; col <= m_Columns.Count; col++)
                {
                    GridStyleInfo style = Query(row, col, m_Columns[col - 1].GetValue(m_Items[row - 1], null));
                    DataGridViewCell cell = m_View.Rows[index].Cells[col - 1];
                    cell.Value = style.Text;
                    cell.ToolTipText = style.CellTipText ?? string.Empty;
                    cell.Style.WrapMode = style.WrapText ? DataGridViewTriState.True : DataGridViewTriState.False;
                }
            }
        }

        private GridStyleInfo Query(int rowIndex, int colIndex, object value)
        {
            var style = new GridStyleInfo { CellValue = value };
            Grid.RaiseQueryCellInfo(new GridQueryCellInfoEventArgs(rowIndex, colIndex, style));
            return style;
        }
    }

    /// <summary>The grid under a GridListControl: column widths, scrolling, base styles, the cell query.</summary>
    public class GridListGrid
    {
        private readonly GridListControl m_Owner;

        internal GridListGrid(GridListControl owner)
        {
            m_Owner = owner;
            ColWidths = new GridColWidthCollection(this);
            RowHeights = new GridRowHeightCollection(owner);
            BaseStylesMap = new GridBaseStylesMap();
        }

        public GridColWidthCollection ColWidths { get; private set; }
        public GridRowHeightCollection RowHeights { get; private set; }
        public GridBaseStylesMap BaseStylesMap { get; private set; }
        public bool HScrollPixel { get; set; }
        public GridScrollbarMode HScrollBehavior
        {
            get { return m_Owner.View.ScrollBars.HasFlag(ScrollBars.Horizontal) ? GridScrollbarMode.Automatic : GridScrollbarMode.Disabled; }
            set { m_Owner.View.ScrollBars = value == GridScrollbarMode.Disabled ? ScrollBars.Vertical : ScrollBars.Both; }
        }
        public event GridQueryCellInfoEventHandler QueryCellInfo;
        public event GridRowColSizeChangedEventHandler ColWidthsChanged;

        internal void RaiseQueryCellInfo(GridQueryCellInfoEventArgs e)
        {
            QueryCellInfo?.Invoke(this, e);
        }

        internal void SetColWidth(int colIndex, int width)
        {
            bool shown = colIndex >= 1 && colIndex <= m_Owner.View.Columns.Count;
            if (shown)
                m_Owner.View.Columns[colIndex - 1].Width = width;
            ColWidthsChanged?.Invoke(this, new GridRowColSizeChangedEventArgs(shown));
        }
    }

    public class GridColWidthCollection : Dictionary<int, int>
    {
        private readonly GridListGrid m_Grid;

        internal GridColWidthCollection(GridListGrid grid)
        {
            m_Grid = grid;
        }

        public new int this[int colIndex]
        {
            get { int width; return TryGetValue(colIndex, out width) ? width : 100; }
            set
            {
                base[colIndex] = value;
                m_Grid.SetColWidth(colIndex, value);
            }
        }
    }

    public class GridRowHeightCollection
    {
        private readonly GridListControl m_Owner;

        internal GridRowHeightCollection(GridListControl owner)
        {
            m_Owner = owner;
        }

        /// <summary>Fits the heights of the rows in the range to their (wrapped) text.</summary>
        public void ResizeToFit(GridRangeInfo range)
        {
            m_Owner.View.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCells);
        }
    }
}
