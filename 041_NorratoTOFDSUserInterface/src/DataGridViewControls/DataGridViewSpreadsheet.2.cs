using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject.Resource;

namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// What the grids built on the spreadsheet (the TD mode editor's state grids) ask of it:
    /// the page they show, the pending cut/copy range (shared by all grids, as the clipboard
    /// is), the selection kept across a rebuild, and extra context-menu items.
    /// </summary>
    public partial class DataGridViewSpreadsheet
    {
        private static ClipboardControl s_clipboard = new ClipboardControl();

        /// <summary>The page (kind of component) the grid shows.</summary>
        public int PageNumber { get; set; }

        /// <summary>The name of the tab page the grid is on; undo events are recorded under it.</summary>
        public string TabPageName
        {
            get { return UndoPage; }
            set { UndoPage = value; }
        }

        /// <summary>The current cell when it holds a formula, else null.</summary>
        public FunctionEditCell CurrentFunctionEditCell
        {
            get { return CurrentCell as FunctionEditCell; }
        }

        public void AddContextMenuItem(ToolStripItem item, bool bInstanceItem)
        {
            ContextMenuStrip.Items.Add(item);
        }

        /// <summary>The selected cells' rows and columns, first to last inclusive.</summary>
        public Rectangle GetSelectionRectangle()
        {
            Rectangle r = SelectionBounds();
            return r.IsEmpty ? r : Rectangle.FromLTRB(r.Left, r.Top, r.Right - 1, r.Bottom - 1);
        }

        /// <summary>Forgets the marks of a previous cut or copy.</summary>
        public void ResetCopying()
        {
            s_clipboard = new ClipboardControl();
            Invalidate();
        }

        /// <summary>Marks the selection as the range being copied.</summary>
        public void SetCutCopySelectionSides()
        {
            s_clipboard.CutPage = PageNumber;
            s_clipboard.CutRange = GetSelectionRectangle();
            Invalidate();
        }

        /// <summary>Puts text on the clipboard as a spreadsheet cut or copy of the range.</summary>
        public void SetClipboardData(string text, int page, NorratoCutCopyMode mode, Rectangle range)
        {
            s_clipboard = new ClipboardControl() { CutPage = page, CutRange = range, Mode = mode };
            DataObject data = new DataObject();
            data.SetData(DataFormats.UnicodeText, text ?? string.Empty);
            data.SetData(NorratoCutCopyFormat, mode == NorratoCutCopyMode.Cut ? "Cut" : "Copy");
            Clipboard.SetDataObject(data, true);
        }

        public ClipboardControl GetClipboardControl()
        {
            return s_clipboard;
        }

        public object[] GetCutCopySelection()
        {
            return new object[] { s_clipboard };
        }

        public CutCell[] GetCurrentSelection()
        {
            List<CutCell> cells = new List<CutCell>();
            foreach (DataGridViewCell c in SelectedCells)
                cells.Add(new CutCell(c.RowIndex, c.ColumnIndex));
            return cells.ToArray();
        }

        public CutCell GetCurrentCellLocation()
        {
            return CurrentCell == null ? null : new CutCell(CurrentCell.RowIndex, CurrentCell.ColumnIndex);
        }

        /// <summary>Records the grid's selection in an undo event.</summary>
        public void GetCurrentState(UndoRedoEvent urEvent)
        {
            urEvent.Selection = GetCurrentSelection();
        }

        /// <summary>Selects again, after a rebuild, the cells (and current cell) that still exist.</summary>
        public void RestoreState(object[] cutCopy, CutCell[] selection, CutCell current)
        {
            if (cutCopy != null && cutCopy.Length > 0 && cutCopy[0] is ClipboardControl)
                s_clipboard = (ClipboardControl)cutCopy[0];
            if (current != null && current.Row < RowCount && current.Column < ColumnCount && Columns[current.Column].Visible)
                CurrentCell = Rows[current.Row].Cells[current.Column];
            ClearSelection();
            if (selection == null)
                return;
            foreach (CutCell c in selection)
            {
                if (c.Row >= 0 && c.Row < RowCount && c.Column >= 0 && c.Column < ColumnCount)
                    Rows[c.Row].Cells[c.Column].Selected = true;
            }
        }
    }
}
