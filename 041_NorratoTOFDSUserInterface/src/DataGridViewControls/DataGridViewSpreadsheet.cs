using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject.Resource;

namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// The grid of a formula spreadsheet: cells hold FunctionEditCellValues, edits are recorded
    /// in the undo history, and cut, copy, paste and paste special use the clipboard with a
    /// marker that says the data came from a spreadsheet grid.
    /// </summary>
    public partial class DataGridViewSpreadsheet : DataGridView
    {
        /// <summary>Clipboard format that marks a spreadsheet cut or copy ("Cut" or "Copy").</summary>
        public const string NorratoCutCopyFormat = "NorratoCutCopy";

        /// <summary>A cell value change the grid can undo and redo itself.</summary>
        public class CellValueCommand : IUndoRedoCommand
        {
            public int Row;
            public int Column;
            public string OldValue;
            public string NewValue;
        }

        /// <summary>The clipboard text to paste specially and the cell it goes to.</summary>
        public class PasteSpecialEventArgs : EventArgs
        {
            public string Text;
            public int Row;
            public int Column;
            public NorratoCutCopyMode Mode;
        }

        public delegate void PasteSpecialEventHandler(object sender, PasteSpecialEventArgs e);

        /// <summary>An undo or redo that concerns other controls.</summary>
        public event UndoRedoEventHandler HandleUndoRedoEvent;
        /// <summary>A command of an undo the grid cannot apply itself.</summary>
        public event UnhandledUndoRedoCommandEventHandler UnhandledUndoEvent;
        /// <summary>A command of a redo the grid cannot apply itself.</summary>
        public event UnhandledUndoRedoCommandEventHandler UnhandledRedoEvent;
        /// <summary>The grid's rows must be built again from its source.</summary>
        public event EventHandler RebuildRequired;
        /// <summary>The user asked to edit the current cell's formula.</summary>
        public event EventHandler EditFormula;
        /// <summary>The context menu is about to open; it may be cancelled.</summary>
        public new event CancelEventHandler ContextMenuOpening;
        /// <summary>The user pasted with Ctrl+Shift+V.</summary>
        public event PasteSpecialEventHandler PasteSpecial;

        private string m_sPage = string.Empty;

        public DataGridViewSpreadsheet()
        {
            AllowUserToAddRows = false;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += (s, e) => { if (ContextMenuOpening != null) ContextMenuOpening(this, e); };
        }

        /// <summary>The page name undo events of this grid are recorded under.</summary>
        public string UndoPage
        {
            get { return m_sPage; }
            set { m_sPage = value ?? string.Empty; }
        }

        /// <summary>The value of the current cell, or null when it is not a formula cell.</summary>
        public FunctionEditCellValue CurrentFunctionEditValue
        {
            get { return CurrentCell == null ? null : CurrentCell.Value as FunctionEditCellValue; }
        }

        /// <summary>
        /// Sets the current cell's formula text, recording the change for undo. Read-only
        /// cells are left as they are.
        /// </summary>
        public void UpdateFormulaValue(string _value)
        {
            if (CurrentCell == null)
                return;
            SetCellValue(CurrentCell.RowIndex, CurrentCell.ColumnIndex, _value, "Edit");
        }

        private bool SetCellValue(int row, int column, string value, string hint)
        {
            FunctionEditCellValue cell = Rows[row].Cells[column].Value as FunctionEditCellValue;
            if (cell == null || cell.ReadOnly || cell.Value == value)
                return false;
            UndoRedoEvent urEvent = new UndoRedoEvent(m_sPage, hint);
            urEvent.Commands.Add(new CellValueCommand() { Row = row, Column = column, OldValue = cell.Value, NewValue = value });
            cell.Value = value;
            InvalidateCell(column, row);
            UndoRedo.Instance.SaveState(urEvent);
            return true;
        }

        protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
        {
            // A typed value goes through the undo history like one set from the function bar.
            FunctionEditCellValue cell = Rows[e.RowIndex].Cells[e.ColumnIndex].Value as FunctionEditCellValue;
            if (cell != null && e.Value is string)
            {
                SetCellValue(e.RowIndex, e.ColumnIndex, (string)e.Value, "Edit");
                e.Value = cell;
                e.ParsingApplied = true;
                return;
            }
            base.OnCellParsing(e);
        }

        /// <summary>
        /// Applies an undo: the grid's own cell changes are reverted; other commands go to
        /// UnhandledUndoEvent. True when such a command was passed on, as the grid must then be
        /// rebuilt.
        /// </summary>
        public bool ProcessUndoEvent(UndoRedoEvent _undoEvent)
        {
            return Process(_undoEvent, true);
        }

        /// <summary>Applies a redo, as ProcessUndoEvent does an undo.</summary>
        public bool ProcessRedoEvent(UndoRedoEvent _redoEvent)
        {
            return Process(_redoEvent, false);
        }

        private bool Process(UndoRedoEvent urEvent, bool bUndo)
        {
            if (urEvent == null)
                return false;
            if (urEvent.ComponentTypePage != m_sPage)
            {
                // The event belongs to another page: whoever owns that page applies it.
                if (HandleUndoRedoEvent != null)
                    HandleUndoRedoEvent(this, new UndoRedoEventArgs(urEvent, bUndo));
                return false;
            }
            bool bRebuild = false;
            List<IUndoRedoCommand> commands = new List<IUndoRedoCommand>(urEvent.Commands);
            if (bUndo)
                commands.Reverse();
            foreach (IUndoRedoCommand command in commands)
            {
                CellValueCommand cvc = command as CellValueCommand;
                if (cvc != null && cvc.Row < RowCount && cvc.Column < ColumnCount)
                {
                    FunctionEditCellValue cell = Rows[cvc.Row].Cells[cvc.Column].Value as FunctionEditCellValue;
                    if (cell != null)
                        cell.Value = bUndo ? cvc.OldValue : cvc.NewValue;
                    InvalidateCell(cvc.Column, cvc.Row);
                }
                else
                {
                    UnhandledUndoRedoCommandEventHandler handler = bUndo ? UnhandledUndoEvent : UnhandledRedoEvent;
                    if (handler != null)
                        handler(this, new UnhandledUndoRedoCommandEventArgs(command, urEvent));
                    bRebuild = true;
                }
            }
            return bRebuild;
        }

        /// <summary>Whether the clipboard holds a cut or copy of a spreadsheet grid.</summary>
        public NorratoCutCopyMode ClipboardContainsNorratoCutCopy()
        {
            try
            {
                IDataObject data = Clipboard.GetDataObject();
                if (data != null && data.GetDataPresent(NorratoCutCopyFormat))
                {
                    string mode = data.GetData(NorratoCutCopyFormat) as string;
                    return mode == "Cut" ? NorratoCutCopyMode.Cut : (mode == "Copy" ? NorratoCutCopyMode.Copy : NorratoCutCopyMode.None);
                }
            }
            catch (Exception)
            {
            }
            return NorratoCutCopyMode.None;
        }

        /// <summary>
        /// Puts the selected cells' texts on the clipboard as tab-separated rows, marked as a
        /// spreadsheet cut or copy. A cut also blanks the cells (one undo step).
        /// </summary>
        public void CopySelection(NorratoCutCopyMode mode)
        {
            Rectangle r = SelectionBounds();
            if (r.IsEmpty)
                return;
            StringBuilder sb = new StringBuilder();
            for (int row = r.Top; row < r.Bottom; row++)
            {
                for (int col = r.Left; col < r.Right; col++)
                {
                    FunctionEditCellValue cell = Rows[row].Cells[col].Value as FunctionEditCellValue;
                    sb.Append(cell != null ? cell.Value : Convert.ToString(Rows[row].Cells[col].Value));
                    if (col < r.Right - 1)
                        sb.Append('\t');
                }
                sb.Append("\r\n");
            }
            DataObject data = new DataObject();
            data.SetData(DataFormats.UnicodeText, sb.ToString());
            data.SetData(NorratoCutCopyFormat, mode == NorratoCutCopyMode.Cut ? "Cut" : "Copy");
            Clipboard.SetDataObject(data, true);
            if (mode == NorratoCutCopyMode.Cut)
            {
                UndoRedoEvent urEvent = new UndoRedoEvent(m_sPage, "Cut");
                for (int row = r.Top; row < r.Bottom; row++)
                    for (int col = r.Left; col < r.Right; col++)
                        AddChange(urEvent, row, col, string.Empty);
                if (urEvent.Commands.Count > 0)
                    UndoRedo.Instance.SaveState(urEvent);
            }
        }

        /// <summary>
        /// Pastes tab-separated rows from the clipboard at the current cell (one undo step).
        /// </summary>
        public void PasteClipboard()
        {
            if (CurrentCell == null || !Clipboard.ContainsText())
                return;
            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            UndoRedoEvent urEvent = new UndoRedoEvent(m_sPage, "Paste");
            for (int i = 0; i < lines.Length && CurrentCell.RowIndex + i < RowCount; i++)
            {
                string[] values = lines[i].Split('\t');
                for (int j = 0; j < values.Length && CurrentCell.ColumnIndex + j < ColumnCount; j++)
                    AddChange(urEvent, CurrentCell.RowIndex + i, CurrentCell.ColumnIndex + j, values[j]);
            }
            if (urEvent.Commands.Count > 0)
                UndoRedo.Instance.SaveState(urEvent);
        }

        private void AddChange(UndoRedoEvent urEvent, int row, int col, string value)
        {
            FunctionEditCellValue cell = Rows[row].Cells[col].Value as FunctionEditCellValue;
            if (cell == null || cell.ReadOnly || cell.Value == value)
                return;
            urEvent.Commands.Add(new CellValueCommand() { Row = row, Column = col, OldValue = cell.Value, NewValue = value });
            cell.Value = value;
            InvalidateCell(col, row);
        }

        private Rectangle SelectionBounds()
        {
            int top = int.MaxValue, left = int.MaxValue, bottom = -1, right = -1;
            foreach (DataGridViewCell c in SelectedCells)
            {
                top = Math.Min(top, c.RowIndex);
                left = Math.Min(left, c.ColumnIndex);
                bottom = Math.Max(bottom, c.RowIndex);
                right = Math.Max(right, c.ColumnIndex);
            }
            return bottom < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!IsCurrentCellInEditMode)
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.C:
                        CopySelection(NorratoCutCopyMode.Copy);
                        return true;
                    case Keys.Control | Keys.X:
                        CopySelection(NorratoCutCopyMode.Cut);
                        return true;
                    case Keys.Control | Keys.V:
                        PasteClipboard();
                        return true;
                    case Keys.Control | Keys.Shift | Keys.V:
                        OnPasteSpecial();
                        return true;
                    case Keys.F2:
                        if (EditFormula != null)
                            EditFormula(this, EventArgs.Empty);
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Raises PasteSpecial with the clipboard text for the current cell.</summary>
        public void OnPasteSpecial()
        {
            if (PasteSpecial == null || CurrentCell == null || !Clipboard.ContainsText())
                return;
            PasteSpecial(this, new PasteSpecialEventArgs()
            {
                Text = Clipboard.GetText(),
                Row = CurrentCell.RowIndex,
                Column = CurrentCell.ColumnIndex,
                Mode = ClipboardContainsNorratoCutCopy()
            });
        }

        protected void OnRebuildRequired()
        {
            if (RebuildRequired != null)
                RebuildRequired(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A column of copy-select cells whose cells show a highlight while the mouse rolls over them.
    /// </summary>
    public class DataGridViewCopyRolloverCellColumn : DataGridViewColumn
    {
        public DataGridViewCopyRolloverCellColumn() : base(new DataGridViewCopySelectCell()) { }
    }

    /// <summary>
    /// A text cell that shows a value's text (FunctionEditCellValue.Text) and its tool tip,
    /// highlighted while the mouse is over it.
    /// </summary>
    public class DataGridViewCopySelectCell : DataGridViewTextBoxCell
    {
        private bool m_bRollover;

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            FunctionEditCellValue fev = value as FunctionEditCellValue;
            if (fev != null)
            {
                ToolTipText = fev.ToolTip;
                return fev.Text;
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        protected override void OnMouseEnter(int rowIndex)
        {
            m_bRollover = true;
            if (DataGridView != null)
                DataGridView.InvalidateCell(this);
            base.OnMouseEnter(rowIndex);
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            m_bRollover = false;
            if (DataGridView != null)
                DataGridView.InvalidateCell(this);
            base.OnMouseLeave(rowIndex);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (m_bRollover)
            {
                cellStyle = new DataGridViewCellStyle(cellStyle);
                cellStyle.BackColor = ControlPaint.Light(cellStyle.SelectionBackColor, 1.5f);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
