/*
 * Spreadsheet-style editors for a state list. StateGrid adds Copy, Delete and Insert State items
 * to the grid's context menu. It undoes and redoes insert, delete and paste commands by changing
 * the shared StateListPanel and rebuilding the grid. DeviceGrid, ConditionGrid and TriggerGrid
 * each rebuild columns and rows from that list in PopulateGrid, and raise EditFormulaClick with an
 * EditFormulaEventArgs when a formula cell is edited. PopulateGrid must run before the menu,
 * undo/redo or rebuild handlers, because it stores the list and page they reuse. FormulaKey tests
 * whether a dotted formula key falls under Conditions.Triggers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.DataGridViewControls;
using Norrato.TOFDS.GlobalObject.Resource;

namespace Norrato.TOFDS.Instrument.BonanzaTD
{
    internal abstract partial class StateGrid : SpreadFormulaGrid
    {
        #region UIevents
        /// <summary>
        /// Raised by the subclasses' OnEditFormulaClick through RaiseEditFormulaClick. It carries
        /// the state node, key and formula of the cell being edited.
        /// </summary>
        public event EditFormulaEventHandler EditFormulaClick;
        #endregion UIevents

        #region variables
        /// <summary>
        /// The state list the grid shows. PopulateGrid assigns it, and copy, insert and undo/redo
        /// change it before asking for a rebuild.
        /// </summary>
        protected StateListPanel m_StateList;
        /// <summary>
        /// Component group shown on this grid: the int page given to PopulateGrid, cast to this
        /// enum and passed back as the page on every rebuild.
        /// </summary>
        protected ComponentTypeGroup m_ComponentType;

        private ToolStripMenuItem menuItemCopyState;
        private ToolStripMenuItem menuItemDeleteState;
        private ToolStripMenuItem menuItemInsertState;

        #endregion variables

        /// <summary>
        /// Each subclass clears and rebuilds all columns and rows from _dataSource, which must be a
        /// StateListPanel, for the group _page. It stores both values so later rebuilds can call it
        /// again with the same arguments.
        /// </summary>
        public abstract override void PopulateGrid(object _dataSource, int _page);

        protected void RaiseEditFormulaClick(object _sender, EditFormulaEventArgs _e)
        {
            // Copying the delegate to a local before the null check keeps a handler removed
            // between the check and the call from causing a null reference.
            EditFormulaEventHandler handler = EditFormulaClick;
            if (handler != null)
            {
                handler(_sender, _e);
            }
        }

        public StateGrid()
            : base()
        {
            // disposeFlag turns true only after all setup has run. If InitializeComponent or the
            // help registration throws, the finally block disposes the half-built control, and the
            // exception still reaches the caller.
            bool disposeFlag = false;
            try
            {
                this.InitializeComponent();

                // Registers the spreadsheet help topic for this control; each subclass constructor
                // then replaces the keyword with its own topic.
                ModeEditorForm.helpProvider.SetHelpNavigator((Control)this, HelpNavigator.Topic);
                ModeEditorForm.helpProvider.SetHelpKeyword((Control)this, "SpreadSheets.htm");
                disposeFlag = true;
            }
            finally
            {
                if (!disposeFlag)
                {
                    // Should only dispose on serious errors
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Copy and Delete are enabled only when at least one whole row is selected. Insert is
        /// enabled only when ClipboardContainsNorratoCutCopy reports Copy mode, so a cut on the
        /// clipboard leaves Insert disabled.
        /// </summary>
        protected override void ContextMenuOpening(object _sender, CancelEventArgs _e)
        {
            bool copyState = false;
            if (dataGrid.SelectedRows.Count > 0)
                copyState = true;
            menuItemCopyState.Enabled = copyState;

            bool deleteState = false;
            if (dataGrid.SelectedRows.Count > 0)
                deleteState = true;
            menuItemDeleteState.Enabled = deleteState;

            bool insertState = false;
            if (dataGrid.ClipboardContainsNorratoCutCopy() == NorratoCutCopyMode.Copy)
                insertState = true;
            menuItemInsertState.Enabled = insertState;
        }

        /// <summary>
        /// Reverses a command by changing m_StateList directly and then rebuilding the grid. The
        /// three type tests are separate ifs, so a command matching none of them is ignored.
        /// </summary>
        protected override void HandleUndoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e)
        {
            IUndoRedoCommand command = null;
            InsertRowUndo insUndo = null;
            int i;
            PasteRowUndo pasteUndo = null;
            DeleteRowUndo delUndo = null;

            command = _e.Command;

            if (typeof(InsertRowUndo).IsInstanceOfType(command))
            {
                insUndo = (InsertRowUndo)command;
                #region undo for insert state
                // Deletes at InsertionIndex on every pass because the next inserted state shifts
                // up into that slot. The loop runs Bottom - Top + 1 times: for example, copy range
                // 2..4 inserted at 7 deletes index 7 three times, which removes states 7, 8 and 9.
                for(i = insUndo.TopCopyIndex; i <= insUndo.BottomCopyIndex; i ++)
                {
                    m_StateList.DeleteItem(insUndo.InsertionIndex);
                }                

                // Rebuilds from the changed list so the grid rows match the model again.
                PopulateGrid(m_StateList, (int)m_ComponentType);
                #endregion undo for insert state
            }

            // Undo the delete
            if (typeof(DeleteRowUndo).IsInstanceOfType(command))
            {
                delUndo = (DeleteRowUndo)command;
                // OldValues are the states the delete removed; inserting them back at FromIndex
                // restores their original positions.
                m_StateList.InsertStates(delUndo.FromIndex, (object[])delUndo.OldValues);
                PopulateGrid(m_StateList, (int)m_ComponentType);
            }

            // Undo the paste
            if (typeof(PasteRowUndo).IsInstanceOfType(command))
            {
                pasteUndo = (PasteRowUndo)command;

                // UndoValues are the states as they were before the paste, and pasting them back
                // at RowIndex restores them. The group passed is always ComponentTypeGroup.Other,
                // whatever page is shown.
                m_StateList.PasteStates(ComponentTypeGroup.Other, pasteUndo.UndoValues, pasteUndo.RowIndex, null);

                PopulateGrid(m_StateList, (int)m_ComponentType);
            }
        }

        /// <summary>
        /// Mirrors HandleUndoCommand: it reapplies an insert, delete or paste to m_StateList and
        /// rebuilds. Commands of other types are ignored.
        /// </summary>
        protected override void HandleRedoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e)
        {
            InsertRowUndo insUndo = null;
            int i;
            PasteRowUndo pasteUndo = null;
            DeleteRowUndo delUndo = null;

            IUndoRedoCommand cmd = _e.Command;

            // Redo the insert
            if (typeof(InsertRowUndo).IsInstanceOfType(cmd))
            {
                insUndo = (InsertRowUndo)cmd;

                // Repeats the original insert with the same copied range and insertion index that
                // InsertRows used.
                m_StateList.InsertStates(insUndo.TopCopyIndex, insUndo.BottomCopyIndex, insUndo.InsertionIndex);

                PopulateGrid(m_StateList, (int)m_ComponentType);
            }

            // Redo the delete
            if (typeof(DeleteRowUndo).IsInstanceOfType(cmd))
            {
                delUndo = (DeleteRowUndo)cmd;

                // Deletes at FromIndex once per removed state, because each later state shifts up
                // into that slot. For example, three old values at index 5 remove states 5, 6 and
                // 7.
                for (i = 0; i < ((object[])delUndo.OldValues).Length; i++)
                {   
                    m_StateList.DeleteItem(delUndo.FromIndex);
                }                
        
                PopulateGrid(m_StateList, (int)m_ComponentType);
            }

            // Redo the paste
            if (typeof(PasteRowUndo).IsInstanceOfType(cmd))
            {
                pasteUndo = (PasteRowUndo)cmd;

                // RedoValues are the states as the paste left them; pasting them again at RowIndex
                // reapplies it.
                m_StateList.PasteStates(ComponentTypeGroup.Other, pasteUndo.RedoValues, pasteUndo.RowIndex, null);

                PopulateGrid(m_StateList, (int)m_ComponentType);
            }
        }

        #region ContextMenu Managers

        #region CopyState
        /// <summary>
        /// Copies the selected rows to the clipboard
        /// </summary>
        private void CopyRows(object _sender, EventArgs _e)
        {
            List<int> rowIndexes = null;
            Rectangle selectRect;
            string copyString;

            // First reset the cut/copy marks in case copying the same segment several times in a row,
            // which may result in window handle revisions and the lost of the cut marks
            dataGrid.ResetCopying();

            copyString = null;

            // With no row selected the clipboard is left untouched, even though the copy marks
            // were already reset above.
            if (dataGrid.SelectedRows.Count > 0)
            {
                rowIndexes = new List<int>();

                foreach (DataGridViewRow row in dataGrid.SelectedRows)
                {
                    // The Contains check keeps each row index only once in the list.
                    if (!rowIndexes.Contains(row.Index))
                    {
                        rowIndexes.Add(row.Index);
                    }
                }

                // The sort puts states on the clipboard in grid order even if SelectedRows lists
                // them in another order. For example, selecting row 5 and then row 2 still copies
                // state 2 before state 5.
                rowIndexes.Sort();

                // This first bit is used to format the marker lines around the copy area
                dataGrid.SetCutCopySelectionSides();
                                
                // Each state's delimited text is appended in ascending row order to build one
                // clipboard string.
                copyString = string.Empty;
                foreach (int row in rowIndexes)
                {
                    // Add this state to the delimited copy buffer
                    copyString += m_StateList.CreateDelimitedState(row);
                }

                // Get the selection rectangle
                selectRect = dataGrid.GetSelectionRectangle();

                // Cut/Copy the values from the grid
                this.dataGrid.SetClipboardData(copyString, (int)m_ComponentType, NorratoCutCopyMode.Copy, selectRect);
            }
        }
        
        #endregion

        #region InsertState
        /// <summary>
        /// Inserts new rows into the grid with previously retrieved values
        /// </summary>
        private void InsertRows(object sender, EventArgs _e)
        {
            // Inserts copies of the states in the clipboard's CutRange above the topmost selected
            // row. It records an InsertRowUndo holding that range and the insertion index, selects
            // the new rows, rebuilds the grid and saves the undo event.
            UndoRedoEvent urEvent = null;
            int insertRowIndex;
            ClipboardControl currentClipboard = null;

            #region Button press checks
            // Insertion needs a selected row as its target.
            if (dataGrid.SelectedRows.Count == 0)
            {
                return;
            }

            int i;
            // Find the lowest index row selected and use this as the row for grid insersion
            // Add the new rows into the gui and also the application cell store
            // Once the  are added go through and correct the selection
            insertRowIndex = Int32.MaxValue;
            // Takes the smallest selected index. For example, selected rows 6, 3 and 9 give 3, so
            // the copied states go in above state 3.
            for (i = 0; i < dataGrid.SelectedRows.Count; ++i)
            {
                insertRowIndex = Math.Min(insertRowIndex, dataGrid.SelectedRows[i].Index);
            }

            // Still MaxValue only if no selected row lowered it.
            if (insertRowIndex == Int32.MaxValue)
            {
                return;
            }

            #endregion Button press checks

            // this.Parent must be set here, because its Name labels the undo event.
            urEvent = new UndoRedoEvent(this.Parent.Name, "Insert states");

            // The clipboard contents and the grid state are captured before m_StateList changes,
            // so undo can return to them.
            urEvent.ClipboardData = (DataObject)Clipboard.GetDataObject();

            dataGrid.GetCurrentState(urEvent);

            // CutRange.Top and CutRange.Bottom are the state-list indexes of the copied rows; they
            // feed both the undo record and the insert itself.
            currentClipboard = dataGrid.GetClipboardControl();
            urEvent.Selection = dataGrid.GetCurrentSelection();

            // This set up the copy undo event
            urEvent.Commands.Add(new InsertRowUndo(currentClipboard.CutRange.Top,
                currentClipboard.CutRange.Bottom, insertRowIndex));

            // Insert the new items list
            m_StateList.InsertStates(currentClipboard.CutRange.Top,
                                     currentClipboard.CutRange.Bottom,
                                     insertRowIndex);
            
            // Clear the grid selection
            dataGrid.ClearSelection();

            // Go through and select the previously inserted rows on the grid
            int numRows = 0;
            // Selects one grid row per copied state, starting at insertRowIndex. The grid has not
            // been rebuilt from the enlarged list yet, so the RowCount check skips indexes past
            // the old last row.
            for (int index = currentClipboard.CutRange.Top;
                index <= currentClipboard.CutRange.Bottom; index++)
            {
                if (numRows + insertRowIndex < dataGrid.RowCount)
                {
                    dataGrid.Rows[numRows + insertRowIndex].Selected = true;
                }
                numRows++;
            }

            // Replaces the pre-insert selection assigned above with the selection of the inserted
            // rows.
            urEvent.Selection = dataGrid.GetCurrentSelection();
            
            // PopulateGrid reads the current selection before clearing and restores it afterwards,
            // so the rows just selected stay selected in the rebuilt grid.
            PopulateGrid(m_StateList, (int)m_ComponentType);

            // Hands the event to the UndoRedo singleton once it holds a command.
            if (urEvent.Commands.Count > 0)
            {
                //  Notify the UndoRedo that something needs to be saved
                UndoRedo.Instance.SaveState(urEvent);
            }
        }
        #endregion

        #endregion ContextMenu Managers

        /// <summary>
        /// Builds the three context-menu items, wires them to CopyRows, DeleteRows and InsertRows,
        /// and adds them to the grid. It then docks the control to fill its parent, so the 600x600
        /// size only applies before docking lays it out.
        /// </summary>
        private void InitializeComponent()
        {
            #region ContextMenus
            this.menuItemCopyState = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopyState.Name = "menuItemCopyState";
            this.menuItemCopyState.Text = "Copy State";
            this.menuItemCopyState.Click += new EventHandler(CopyRows);
            dataGrid.AddContextMenuItem(menuItemCopyState, true);

            this.menuItemDeleteState = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteState.Name = "menuItemDeleteState";
            this.menuItemDeleteState.Text = "Delete State";
            this.menuItemDeleteState.Click += new EventHandler(DeleteRows);
            dataGrid.AddContextMenuItem(menuItemDeleteState, true);

            this.menuItemInsertState = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemInsertState.Name = "menuItemInsertState";
            this.menuItemInsertState.Text = "Insert State";
            this.menuItemInsertState.Click += new EventHandler(InsertRows);
            dataGrid.AddContextMenuItem(menuItemInsertState, true);
            #endregion ContextMenus

            // Set up the grid
            this.Location = new Point(0, 0);
            this.Size = new Size(600, 600);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }

    }

    #region Component Grids
    #region DeviceGrid
    /// <summary>
    /// The DeviceGrid contains all the valves but not the pumps in the ModeEditor.  
    /// It relies on the ComponentCommand object to display the correct device state in 
    /// the appropriate cell in the grid.
    /// </summary>	
    internal class DeviceGrid : StateGrid
    {
        /// <summary>
        /// Uses the same guarded setup as the base constructor; the valve help keyword set here
        /// replaces the spreadsheet keyword the base set.
        /// </summary>
        public DeviceGrid() : base()
        {
            bool disposeFlag = false; 
            try
            {
                this.Name = "DeviceGrid";

                ModeEditorForm.helpProvider.SetHelpNavigator((Control)this, HelpNavigator.Topic);
                ModeEditorForm.helpProvider.SetHelpKeyword((Control)this, "Valves.htm");
                disposeFlag = true;
            }
            finally
            {
                if (!disposeFlag)
                {
                    // Should only dispose on serious errors
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Builds a frozen State column, then one column per header from GetComponentHeaders, then
        /// one row per state whose cells hold that state's ComponentCommand values.
        /// </summary>
        public override void PopulateGrid(object _dataSource, int _page)
        {
            int i;
            int j;
            object[] values;
            FunctionEditColumn feColumn;
            object[] cells;
            FunctionEditColumn column;
            ComponentCommand cmd;
            StateHolder stateRef;
            string[] headers;
            StateRowHeaderCellValue rowHeaderCellValue;
            object[] storeSelection = null;
            CutCell[] selectedCells = null;
            CutCell currentCell = null;

            feColumn = null;
            headers = null;
            column = null;
            values = null;
            stateRef = null;
            rowHeaderCellValue = null;
            cmd = null;

            try
            {
                m_StateList = (StateListPanel)_dataSource;
                m_ComponentType = (ComponentTypeGroup)_page;
                dataGrid.PageNumber = _page;
                dataGrid.TabPageName = this.Parent.Name;
                // The cut/copy marks, the selection and the current cell are read before
                // Columns.Clear and Rows.Clear discard them, and RestoreState puts them back after
                // the rows are re-added.
                storeSelection = this.dataGrid.GetCutCopySelection();
                selectedCells = dataGrid.GetCurrentSelection();
                currentCell = this.dataGrid.GetCurrentCellLocation();

                dataGrid.Columns.Clear();
                dataGrid.Rows.Clear();


                #region STATE COLUMN
                // Add a header left column for the state names
                feColumn = new FunctionEditColumn();
                feColumn.HeaderText = "State";
                feColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                feColumn.Frozen = true;

                dataGrid.Columns.Add(feColumn);


                // Add the headers for the valve status columns to the grid
                headers = m_StateList.GetComponentHeaders(m_ComponentType);
                // With null headers only the State column exists, and the bounds check below then
                // drops every value.
                if (headers != null)
                {
                    for (i = 0; i < headers.Length; i++)
                    {
                        column = new FunctionEditColumn();
                        column.HeaderText = headers[i];
                        dataGrid.Columns.Add(column);
                    }
                }
                
                #endregion STATE COLUMN

                // Add the valve state values to the grid
                if (m_StateList.Items.Length == 0)
                {
                    // An empty list gets one new state so the grid has a row to show and edit.
                    m_StateList.AddItem();
                }

                for (i = 0; i < m_StateList.Items.Length; i++)
                {
                    values = m_StateList.GetValues(i, m_ComponentType);
                    // cells is sized to the column count, so values beyond the headers are
                    // skipped. For example, 3 headers give 4 columns, and values[0..2] go into
                    // cells[1..3].
                    cells = new object[dataGrid.ColumnCount];

                    stateRef = m_StateList.Items[i];
                    rowHeaderCellValue = new StateRowHeaderCellValue(stateRef);
                    cells[0] = rowHeaderCellValue;

                    // For each value associated with the state
                    for (j = 0; j < values.Length; j++)
                    {
                        // If the value is able to be displayed in the grid, display it
                        if (j + 1 < cells.Length)
                        {
                            // Each command is tagged with its state's caption and XML node;
                            // OnEditFormulaClick later reads StateNode from the current cell to
                            // build the event args.
                            cmd = (ComponentCommand)values[j];
                            cmd.StateName = stateRef.Caption;
                            cmd.StateNode = stateRef.Value;
                            cells[j + 1] = cmd;
                        }
                    }
                    dataGrid.Rows.Add(cells);
                }
                //reselect the previously selected cells
                dataGrid.RestoreState(storeSelection, selectedCells, currentCell);
                this.dataGrid.Focus();
            }

            catch (Exception ex)
            {
                // Any failure while building is passed to Tracer and not rethrown to the caller.
                Tracer.Exception(ex, true, false);
            }
        }

        /// <summary>
        /// Determines which cell was selected for editing then raises an event to update the selected ComponentCommand
        /// </summary>
        public override void OnEditFormulaClick(object _sender, EventArgs _e)
        {
            // Does nothing when the current cell has no function-edit value. Otherwise the value
            // is cast to ComponentCommand, and its StateNode, Key and Value are passed to the
            // handlers.
            ComponentCommand cmd = null;

            if (this.dataGrid.CurrentFunctionEditValue == null)
            {
                return;
            }

            cmd = (ComponentCommand)this.dataGrid.CurrentFunctionEditValue;
            this.RaiseEditFormulaClick(this,
                                  new EditFormulaEventArgs(cmd.StateNode, cmd.Key, cmd.Value));

            // Ensure edit focus is back in the grid
            dataGrid.Focus();
        }

        /// <summary>
        /// Rebuilds with the stored list and page, so it depends on PopulateGrid having run at
        /// least once.
        /// </summary>
        protected override void RebuildRequired(object _sender, EventArgs _e)
        {
            this.PopulateGrid(m_StateList, (int)m_ComponentType);
        }
    }
    #endregion Device Grid

    #region Condition Grid
    /// <summary>
    /// The Condition Grid contains all the condition functions in the ModeEditor
    /// </summary>	
    internal class ConditionGrid : StateGrid
    {
        /// <summary>
        /// Uses the same guarded setup as DeviceGrid, but with the conditions help keyword.
        /// </summary>
        public ConditionGrid()
            : base()
        {
            bool disposeFlag = false;
            try
            {
                this.Name = "ConditionGrid";

                ModeEditorForm.helpProvider.SetHelpNavigator((Control)this, HelpNavigator.Topic);
                ModeEditorForm.helpProvider.SetHelpKeyword((Control)this, "Conditions.htm");

                disposeFlag = true;
            }
            finally
            {
                if (!disposeFlag)
                {
                    // Should only dispose on serious errors
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Has the same layout and selection handling as DeviceGrid, but with one fixed Entry
        /// column. Values are always read from the Condition group, whatever page was passed.
        /// </summary>
        public override void PopulateGrid(object _dataSource, int _page)
        {
            int i;
            int j;
            object[] cells;
            FunctionEditColumn feColumn;
            List<string> headers;
            FunctionEditColumn column;
            object[] values;
            object[] storeSelection = null;
            CutCell[] selectedCells = null;
            CutCell currentCell = null;

            feColumn = null;      
            headers = null;
            column = null;
            values = null;

            try
            {
                m_StateList = (StateListPanel)_dataSource;
                m_ComponentType = (ComponentTypeGroup)_page;
                dataGrid.PageNumber = _page;
                dataGrid.TabPageName = this.Parent.Name;
                storeSelection = this.dataGrid.GetCutCopySelection();
                selectedCells = dataGrid.GetCurrentSelection();
                currentCell = this.dataGrid.GetCurrentCellLocation();

                dataGrid.Columns.Clear();
                dataGrid.Rows.Clear();


                #region STATE COLUMN
                // Add a header left column for the state names
                feColumn = new FunctionEditColumn();
                feColumn.HeaderText = "State";
                feColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                feColumn.Frozen = true;

                dataGrid.Columns.Add(feColumn);


                // Add the headers for the condition columns to the grid
                headers = new List<string>();
                // Gives exactly one Entry column after the State column.
                headers.Add("Entry");
                if (headers != null)
                {
                    for (i = 0; i < headers.Count; i++)
                    {
                        column = new FunctionEditColumn();
                        column.HeaderText = headers[i];
                        dataGrid.Columns.Add(column);
                    }
                }

                #endregion STATE COLUMN                

                if (m_StateList.Items.Length == 0)
                {
                    m_StateList.AddItem();
                }
                
                for (i = 0; i < m_StateList.Items.Length; i++)
                {
                    values = m_StateList.GetValues(i, ComponentTypeGroup.Condition);
                    cells = new object[dataGrid.ColumnCount];                                        
                    cells[0] = new StateRowHeaderCellValue(m_StateList.Items[i]);

                    // Add the condition values to the grid
                    for (j = 0; j < values.Length; j++)
                    {
                        // With two columns only values[0] is shown; any further condition values
                        // are left out of the row.
                        if (j + 1 < cells.Length)
                        {
                            cells[j + 1] = values[j];
                        }
                    }
                    dataGrid.Rows.Add(cells);
                }

                //reselect the previously selected cells
                dataGrid.RestoreState(storeSelection, selectedCells, currentCell);
                this.dataGrid.Focus();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex, true, false);
            }
        }

        /// <summary>
        /// Determines which condition was selected for editing then raises an event to update the ConditionFunctionEditCellValue object
        /// </summary>
        public override void OnEditFormulaClick(object _sender, EventArgs _e)
        {
            ConditionFunctionEditCellValue cnd = null;


            if (this.dataGrid.CurrentFunctionEditValue == null)
            {
                return;
            }

            // The key is fixed to Conditions.Entry rather than read from the cell, so every edit
            // here targets the state's entry condition.
            cnd = (ConditionFunctionEditCellValue)this.dataGrid.CurrentFunctionEditValue;
            this.RaiseEditFormulaClick(this,
                                  new EditFormulaEventArgs(cnd.StateNode, "Conditions.Entry", cnd.Value));

            // Ensure edit focus is back in the grid
            dataGrid.Focus();
        }

        protected override void RebuildRequired(object _sender, EventArgs _e)
        {
            this.PopulateGrid(m_StateList, (int)m_ComponentType);
        }
    }
    #endregion Condition Grid

    #region TriggerGrid
    /// <summary>
    /// TriggerGrid contains all the triggers for the ModeEditor
    /// </summary>	
    internal class TriggerGrid : StateGrid
    {
        /// <summary>
        /// Uses the same guarded setup as DeviceGrid, but with the triggers help keyword.
        /// </summary>
        public TriggerGrid()
            : base()
        {
            bool disposeFlag = false;
            try
            {
                this.Name = "TriggerGrid";

                ModeEditorForm.helpProvider.SetHelpNavigator((Control)this, HelpNavigator.Topic);
                ModeEditorForm.helpProvider.SetHelpKeyword((Control)this, "Triggers.htm");

                disposeFlag = true;
            }
            finally
            {
                if (!disposeFlag)
                {
                    // Should only dispose on serious errors
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Same as DeviceGrid, except the frozen first column is titled Trigger and the values go
        /// into the cells unchanged.
        /// </summary>
        public override void PopulateGrid(object _dataSource, int _page)
        {
            int i;
            int j;
            object[] cells;
            FunctionEditColumn feColumn;
            string[] headers;
            FunctionEditColumn column;
            object[] values;
            object[] storeSelection = null;
            CutCell[] selectedCells = null;
            CutCell currentCell = null;

            feColumn = null;
            headers = null;
            column = null;
            values = null;

            try
            {
                m_StateList = (StateListPanel)_dataSource;
                m_ComponentType = (ComponentTypeGroup)_page;
                dataGrid.PageNumber = _page;
                dataGrid.TabPageName = this.Parent.Name;
                storeSelection = this.dataGrid.GetCutCopySelection();
                selectedCells = dataGrid.GetCurrentSelection();
                currentCell = this.dataGrid.GetCurrentCellLocation();

                dataGrid.Columns.Clear();
                dataGrid.Rows.Clear();


                #region STATE COLUMN
                // Add a header left column for the state names
                feColumn = new FunctionEditColumn();
                feColumn.HeaderText = "Trigger";
                feColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                feColumn.Frozen = true;

                dataGrid.Columns.Add(feColumn);


                // Add the headers for the trigger columns to the grid
                headers = m_StateList.GetComponentHeaders(m_ComponentType);
                // Each header returned for the trigger group becomes one column after the Trigger
                // column.
                if (headers != null)
                {
                    for (i = 0; i < headers.Length; i++)
                    {
                        column = new FunctionEditColumn();
                        column.HeaderText = headers[i];                        
                        dataGrid.Columns.Add(column);
                    }
                }
                                

                #endregion STATE COLUMN

                if (m_StateList.Items.Length == 0)
                {
                    m_StateList.AddItem();
                }

                for (i = 0; i < m_StateList.Items.Length; i++)
                {
                    values = m_StateList.GetValues(i, m_ComponentType);
                    cells = new object[dataGrid.ColumnCount];
                    // The first cell wraps the state so its caption shows and can rename the
                    // state.
                    cells[0] = new StateRowHeaderCellValue(m_StateList.Items[i]);

                    for (j = 0; j < values.Length ; j++)
                    {                        
                        // Add the trigger values to the grid
                        if (j + 1 < cells.Length)
                        {
                            cells[j + 1] = values[j];
                        }
                    }
                    dataGrid.Rows.Add(cells);
                }
                //reselect the previously selected cells
                dataGrid.RestoreState(storeSelection, selectedCells, currentCell);
                this.dataGrid.Focus();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex, true, false);
            }
        }

        /// <summary>
        /// Determines which Trigger was selected for editing then raises an event to update the Trigger CellValue
        /// </summary>
        public override void OnEditFormulaClick(object _sender, EventArgs _e)
        {
            // Uses 'as' rather than a cast, so a current value of another type raises no event.
            // The formula edited is the state's Exit trigger, not the text of the cell.
            TriggerFunctionEditCellValue cnd = null;
            FunctionEditCell cell = null;
            string formula = string.Empty;
            XmlNode exitNode = null;

            #region Function Trace - Don't remove
            Tracer.FunctionPrologue();
            #endregion

            try
            {
                if (this.dataGrid.CurrentFunctionEditValue == null)
                {
                    return;
                }

                cnd = this.dataGrid.CurrentFunctionEditValue as TriggerFunctionEditCellValue;

                if (cnd != null)
                {
                    // Reads the Exit trigger node of the cell's state; if there is none, editing
                    // starts from the {State_Synchronised} formula.
                    exitNode = ModeData.Instance.GetTriggerNode(cnd.StateNode, "Exit");

                    if (exitNode != null)
                    {
                        formula = exitNode.InnerText;
                    }
                    else
                    {
                        formula = "{State_Synchronised}";
                    }

                    // The Conditions.Triggers key with ShowTriggers set to true marks this as a
                    // trigger edit; FormulaKey.IsTriggers returns true for this key.
                    this.RaiseEditFormulaClick(this,
                                          new EditFormulaEventArgs(cnd.StateNode, "Conditions.Triggers", formula, true));

                    // Event handlers run synchronously inside RaiseEditFormulaClick, so any change
                    // they commit is already in place. Refreshing the current row's triggers and
                    // rebuilding then shows it.
                    cell = dataGrid.CurrentFunctionEditCell;
                    
                    if (cell != null)
                    {
                        m_StateList.RefreshTriggers(cell.RowIndex);
                    }
                    PopulateGrid(m_StateList, (int)m_ComponentType);
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to Tracer, and the epilogue below still runs after a caught
                // failure.
                Tracer.Exception(ex);
            }

            #region Function Trace - Don't remove
            Tracer.FunctionEpilogue();
            #endregion
        }

        protected override void RebuildRequired(object _sender, EventArgs _e)
        {
            this.PopulateGrid(m_StateList, (int)m_ComponentType);
        }
    }
    #endregion Trigger Grid

    #endregion Component Grids

    /// <summary>
    /// Helper for dotted formula keys; the private constructor keeps it from being instantiated.
    /// </summary>
    internal class FormulaKey
    {        
        /// <summary>
        /// Splits the key at its first dot, then splits the rest at its next dot. It returns true
        /// when the first part is Conditions and the second is Triggers, ignoring case. For
        /// example, "conditions.TRIGGERS.Exit" returns true and "Conditions.Entry" returns false. A
        /// key with no dot makes IndexOf return -1, so Substring throws
        /// ArgumentOutOfRangeException; a null key throws on ToString.
        /// </summary>
        public static bool IsTriggers(object _key)
        {
            string newKey = string.Empty;
            int dotIndex;
            string subKey = string.Empty;
            string subSubKey = string.Empty;
            string subSubSubKey = string.Empty;

            newKey = _key.ToString();

            subKey = string.Empty;
            subSubKey = string.Empty;
            subSubSubKey = string.Empty;

            dotIndex = newKey.IndexOf('.');

            subKey = newKey.Substring(0, dotIndex);
            newKey = newKey.Substring(dotIndex + 1);

            dotIndex = newKey.IndexOf('.');

            if (dotIndex >= 0)
            {
                subSubKey = newKey.Substring(0, dotIndex);
                subSubSubKey = newKey.Substring(dotIndex + 1);
            }
            else
            {
                subSubKey = newKey;
            }

            return ((String.Compare(subKey, "Conditions",true) == 0) && 
                    (String.Compare(subSubKey, "Triggers",true) == 0));
        }

        private FormulaKey() //Enforced static class
        {
        }
    }
}
