using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject.Resource;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.DataGridViewControls;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    internal abstract partial class StateGrid
    {
        /// <summary>
        /// Ctrl+Shift+V: pastes the values of copied states (as CopyRows puts them on the
        /// clipboard, one tab-delimited state per line) into the states from the cell's row on,
        /// for this grid's component group only and keeping the states' captions. Cut data is not
        /// pasted this way. The paste is recorded for undo.
        /// </summary>
        protected override void PasteSpecial(object _sender, DataGridViewSpreadsheet.PasteSpecialEventArgs _e)
        {
            if (_e.Mode != NorratoCutCopyMode.Copy || string.IsNullOrEmpty(_e.Text))
                return;
            StateHolder[] states = m_StateList.Items;
            if (_e.Row < 0 || _e.Row >= states.Length)
                return;
            string[] rows = _e.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < rows.Length; i++)
            {
                // A copied state is its caption, one field per command and the condition. Only
                // the fields of this grid's commands are kept, so the states keep their names.
                string[] fields = rows[i].Split('\t');
                string row = string.Empty;
                for (int c = 0; c < states[_e.Row].ComponentCommands.Count && c + 1 < fields.Length; c++)
                {
                    if (states[_e.Row].ComponentCommands[c].TypeGroup == m_ComponentType)
                        row += (row.Length > 0 ? "\t" : string.Empty) + fields[c + 1];
                }
                rows[i] = row;
            }

            UndoRedoEvent urEvent = new UndoRedoEvent(this.Parent.Name, "Paste state values");
            dataGrid.GetCurrentState(urEvent);
            urEvent.Selection = dataGrid.GetCurrentSelection();
            m_StateList.PasteStateData(m_ComponentType, rows, _e.Row, 1, urEvent);
            PopulateGrid(m_StateList, (int)m_ComponentType);
            if (urEvent.Commands.Count > 0)
                UndoRedo.Instance.SaveState(urEvent);
        }

        /// <summary>
        /// Deletes the states of the selected rows (one undo step). Each run of adjacent rows is
        /// recorded with its states, from the last run up, so that undo puts them back in place.
        /// </summary>
        private void DeleteRows(object sender, EventArgs _e)
        {
            if (dataGrid.SelectedRows.Count == 0)
                return;
            List<int> rows = new List<int>();
            foreach (DataGridViewRow row in dataGrid.SelectedRows)
            {
                if (!rows.Contains(row.Index))
                    rows.Add(row.Index);
            }
            rows.Sort();
            UndoRedoEvent urEvent = new UndoRedoEvent(this.Parent.Name, "Delete states");
            dataGrid.GetCurrentState(urEvent);
            StateHolder[] states = m_StateList.Items;
            int end = rows.Count - 1;
            while (end >= 0)
            {
                int start = end;
                while (start > 0 && rows[start - 1] == rows[start] - 1)
                    start--;
                int from = rows[start];
                object[] deleted = new object[rows[end] - from + 1];
                for (int i = 0; i < deleted.Length; i++)
                {
                    deleted[i] = states[from + i];
                    m_StateList.DeleteItem(from);
                }
                urEvent.Commands.Add(new DeleteRowUndo(from, deleted));
                end = start - 1;
            }
            dataGrid.ClearSelection();
            PopulateGrid(m_StateList, (int)m_ComponentType);
            UndoRedo.Instance.SaveState(urEvent);
        }
    }
}
