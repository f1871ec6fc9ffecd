// Stand-in for the Syncfusion grid's styles: what a cell (or a column, or a base style) holds - its
// value and value type, text format, cell type with its choices, enabled state and look.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridBorderStyle { None, Solid, Dotted }
    public enum GridVerticalAlignment { Top, Middle, Bottom }
    public enum GridHorizontalAlignment { Left, Center, Right }
    public enum GridSerializeCellsBehavior { SerializeAsRangeStylesIntoCode, SerializeIntoCode }

    [Flags]
    public enum GridSelectionFlags { None = 0, Row = 1, Column = 2, Cell = 4 }

    public static class GridCellTypeName
    {
        public const string TextBox = "TextBox";
        public const string ComboBox = "ComboBox";
        public const string Header = "Header";
    }

    public class GridBorder
    {
        public GridBorder(GridBorderStyle style)
        {
            Style = style;
        }

        public GridBorderStyle Style { get; private set; }
    }

    public class GridBordersInfo
    {
        public GridBorder Top { get; set; }
        public GridBorder Bottom { get; set; }
        public GridBorder Left { get; set; }
        public GridBorder Right { get; set; }
    }

    public class GridFontInfo
    {
        public bool Bold { get; set; }
        public string Facename { get; set; }
    }

    public class GridStyleInfo
    {
        private object m_CellValue;

        public GridStyleInfo()
        {
            Enabled = true;
            Borders = new GridBordersInfo();
            Font = new GridFontInfo();
        }

        internal event EventHandler Changed;

        public string CellType { get; set; }
        public string BaseStyle { get; set; }
        public Type CellValueType { get; set; }
        /// <summary>The .NET format of a value shown as text, e.g. "N4".</summary>
        public string Format { get; set; }
        public StringCollection ChoiceList { get; set; }
        public bool Enabled { get; set; }
        public GridBordersInfo Borders { get; private set; }
        public GridFontInfo Font { get; private set; }
        public BrushInfo Interior { get; set; }
        public string CellTipText { get; set; }
        public bool WrapText { get; set; }
        public GridVerticalAlignment VerticalAlignment { get; set; }
        public GridHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>The value; a text given for a cell with a value type is converted to that type where it can be.</summary>
        public object CellValue
        {
            get { return m_CellValue; }
            set
            {
                object converted = value;
                string text = value as string;
                if (text != null && CellValueType != null && CellValueType != typeof(string))
                {
                    try
                    {
                        converted = Convert.ChangeType(text, CellValueType, CultureInfo.CurrentCulture);
                    }
                    catch (FormatException)
                    {
                        converted = text;
                    }
                }
                m_CellValue = converted;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The value as the cell shows it (formatted with Format).</summary>
        public string Text
        {
            get
            {
                var formattable = m_CellValue as IFormattable;
                if (formattable != null && !string.IsNullOrEmpty(Format))
                {
                    return formattable.ToString(Format, CultureInfo.CurrentCulture);
                }
                return m_CellValue == null ? string.Empty : Convert.ToString(m_CellValue, CultureInfo.CurrentCulture);
            }
            set { CellValue = value; }
        }
    }

    public class GridBaseStyle
    {
        public GridBaseStyle()
        {
            StyleInfo = new GridStyleInfo();
        }

        public string Name { get; set; }
        public GridStyleInfo StyleInfo { get; private set; }
    }

    public class GridBaseStylesMap : List<GridBaseStyle>
    {
        /// <summary>The base style of the name (added when first asked for).</summary>
        public GridBaseStyle this[string name]
        {
            get
            {
                GridBaseStyle style = Find(s => s.Name == name);
                if (style == null)
                    Add(style = new GridBaseStyle { Name = name });
                return style;
            }
        }
    }

    public class GridColWidth
    {
        public GridColWidth(int index, int width)
        {
            Index = index;
            Width = width;
        }

        public int Index { get; private set; }
        public int Width { get; private set; }
    }

    public class GridRowHeight
    {
        public GridRowHeight(int index, int height)
        {
            Index = index;
            Height = height;
        }

        public int Index { get; private set; }
        public int Height { get; private set; }
    }

    /// <summary>A range of cells; the grid's selections are row ranges.</summary>
    public class GridRangeInfo
    {
        private GridRangeInfo(int top, int bottom)
        {
            Top = top;
            Bottom = bottom;
        }

        public int Top { get; private set; }
        public int Bottom { get; private set; }

        public static GridRangeInfo Row(int rowIndex)
        {
            return new GridRangeInfo(rowIndex, rowIndex);
        }

        /// <summary>All rows of the table.</summary>
        public static GridRangeInfo Table()
        {
            return new GridRangeInfo(0, int.MaxValue);
        }
    }

    public class GridCellsChangedEventArgs : EventArgs
    {
        public GridCellsChangedEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
    }

    public class GridCellClickEventArgs : System.ComponentModel.CancelEventArgs
    {
        public GridCellClickEventArgs(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public int RowIndex { get; private set; }
        public int ColIndex { get; private set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs { }

    public delegate void GridCellsChangedEventHandler(object sender, GridCellsChangedEventArgs e);
    public delegate void GridCellClickEventHandler(object sender, GridCellClickEventArgs e);
    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
}
