using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

/**
 * $Id$ : SpreadFormulaGrid.cs $
 * DataGridView containing basic undo/redo and formula support
 * used in other DataGrids.
 */
namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// DataGridView containing basic undo/redo and formula support, used in other DataGrids.
    /// </summary>
    public abstract class SpreadFormulaGrid : UserControl
    {
        /// <summary>
        /// the sub components contained in this form
        /// </summary>
        private IContainer components;
        /// <summary>
        /// the extended (Spreadsheet) DataGridView
        /// </summary>
        protected DataGridViewSpreadsheet dataGrid;
        /// <summary>
        /// the function bar
        /// </summary>
        protected SpreadSheetFunctionBar functionBar;

        /// <summary>
        /// populates the grid with the data
        /// </summary>
        /// <param name="_dataSource"></param>
        /// <param name="_page"></param>
        public abstract void PopulateGrid(Object _dataSource, int _page);

        /// <summary>
        /// For editing the formulas in the cells
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public abstract void OnEditFormulaClick(object _sender, EventArgs _e);
        /// <summary>
        /// The handler that deals with undoing event that are not 
        /// dealt with by the DataGridViewSpreadsheet.
        /// This (and the associated redo) have been used to proxy the undo events
        /// up through this class's parent, eg. the Comparison View.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        protected abstract void HandleUndoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e);
        /// <summary>
        /// Like the undo prosymmetry, but runs the redo that are not dealt with 
        /// by the DataGridViewSpreadsheet.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        protected abstract void HandleRedoCommand(object _sender, UnhandledUndoRedoCommandEventArgs _e);
        /// <summary>
        /// extendions should call this after executing any change 
        /// to the data source 
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        protected abstract void RebuildRequired(object _sender, EventArgs _e);
        /// <summary>
        /// An abstract proxy for DataGridViewSpreadsheet.PasteSpecial
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        protected abstract void PasteSpecial(object _sender, DataGridViewSpreadsheet.PasteSpecialEventArgs _e);

        /// <summary>
        /// basic constructor
        /// </summary>
        public SpreadFormulaGrid()
        {
            // InitializeComponent wires the grid and bar events to the abstract handlers, so they
            // run as the derived class's overrides.
            InitializeComponent();
        }

        /// <summary>
        /// fired when an undo/redo event was not handled by the grid and needs proxying.
        /// </summary>
        public event UndoRedoEventHandler HandleUndoRedoEvent;

        /// <summary>
        /// handles and undone/redone undo/redo event created by this but not 
        /// handled by the Spreadsheet - shouldn't be called by itself.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void OnUndoMenuClick(Object _sender, EventArgs _e)
        {
            // With nothing to undo, return before Undo() is called, so the grid is never handed an
            // event from an empty history.
            if (!UndoRedo.Instance.CanUndo)
            {
                return;
            }
            // Undo() takes the event from the shared history. A true result from the grid means
            // RebuildRequired runs; otherwise the grid is only repainted.
            if (dataGrid.ProcessUndoEvent(UndoRedo.Instance.Undo()))
            {
                RebuildRequired(_sender, _e);
            }
            else
            {
                dataGrid.Refresh();
            }
        }

        /// <summary>
        /// handles the right click context menu event
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        protected virtual void ContextMenuOpening(object _sender, CancelEventArgs _e)
        {
        }

        /// <summary>
        /// see OnUndoMenuClick(...)
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void OnRedoMenuClick(Object _sender, EventArgs _e)
        {
            // Same rule as undo: return before Redo() is called when there is nothing to redo.
            if (!UndoRedo.Instance.CanRedo)
            {
                return;
            }
            if (dataGrid.ProcessRedoEvent(UndoRedo.Instance.Redo()))
            {
                RebuildRequired(_sender, _e);
            }
            else
            {
                dataGrid.Refresh();
            }
        }

        /// <summary>
        /// handles a textbox being changed in the function bar.
        /// </summary>
        /// <param name="_sender">the TextChanged event sender</param>
        /// <param name="_e">the TextChanged event parameters</param>
        public virtual void OnTextChanged(object _sender, SpreadSheetFunctionBar.TextChangedEventArgs _e)
        {
            dataGrid.Focus();
            dataGrid.UpdateFormulaValue(_e.NewText);
        }

        /// <summary>
        /// handles KeyDown within the functionbar
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void FunctionKeyDown(object _sender, KeyEventArgs _e)
        {
            // Focus moves to the grid first because SendKeys goes to whichever control has focus,
            // so the arrow key moves the grid's selection.
            dataGrid.Focus();
            if (_e.KeyCode == Keys.Down) SendKeys.Send("{down}");
            if (_e.KeyCode == Keys.Up) SendKeys.Send("{up}");
        }

        /// <summary>
        /// DataGrid event
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void OnDoubleClick(object _sender, EventArgs _e)
        {
            // An extension point designed to allow reimplementation of the 
            // double click functionality permitting support for formual editing
            // as in the FormulaGrid.
        }

        /// <summary>
        /// handles the datagrid BeginCellEdit event
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void OnCellBeginEdit(object _sender, DataGridViewCellCancelEventArgs _e)
        {
            // Starting any cell edit clears the whole clipboard while it holds a Norrato cut or
            // copy.
            if (dataGrid.ClipboardContainsNorratoCutCopy() != NorratoCutCopyMode.None)
            {
                Clipboard.Clear();
            }

            if (dataGrid.CurrentCell != null)
            {
                // Precondition: the current cell's value is a FunctionEditCellValue or null. A null
                // value has no formula to write to, so it is treated as read-only; any other type
                // fails the cast.
                if (dataGrid.CurrentCell.Value == null || ((FunctionEditCellValue)dataGrid.CurrentCell.Value).ReadOnly)
                {
                    _e.Cancel = true;
                }
            }
            else if (_e.RowIndex < 0 || _e.ColumnIndex < 0)
            {
                _e.Cancel = true;
            }
        }

        /// <summary>
        /// handles a DataGrid SelectionChanged event
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void OnSelectionChanged(object _sender, EventArgs _e)
        {
            // A null value from the grid blanks the bar and makes its formula box read-only.
            functionBar.SetValue(dataGrid.CurrentFunctionEditValue);
        }

        /// <summary>
        /// an UndoRedoEvent occurred that needs proxying as it was not handled.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public virtual void UnhandledUndoRedoEvent(object _sender, UndoRedoEventArgs _e)
        {
            // With no subscriber, the unhandled event is silently dropped.
            if (HandleUndoRedoEvent != null)
            {
                // The sender becomes this control, so the host sees the wrapper rather than the
                // inner grid.
                HandleUndoRedoEvent(this, _e);
            }
        }

        /// <summary>
        /// an UndoEvent occurred (from elsewhere) that needs handling
        /// </summary>
        /// <param name="_undoEvent"></param>
        public void ProcessUndoEvent(UndoRedoEvent _undoEvent)
        {
            // The result is ignored here, and the shared history is neither read nor moved. Unlike
            // OnUndoMenuClick, no rebuild or repaint follows.
            dataGrid.ProcessUndoEvent(_undoEvent);
        }

        /// <summary>
        /// a RedoEvent occurred (from elsewhere) that needs handling
        /// </summary>
        /// <param name="_redoEvent"></param>
        public void ProcessRedoEvent(UndoRedoEvent _redoEvent)
        {
            dataGrid.ProcessRedoEvent(_redoEvent);
        }

        /// <summary>
        /// updates the formula value
        /// </summary>
        /// <param name="_value">the value being updated</param>
        public void UpdateFormulaValue(string _value)
        {
            // The bar is refreshed from the grid after the update, so it shows the value as the
            // grid now holds it.
            dataGrid.UpdateFormulaValue(_value);
            OnSelectionChanged(this, new EventArgs());
            dataGrid.Focus();
        }

        /// <summary>
        /// destructor
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// initialises the component form
        /// </summary>
        private void InitializeComponent()
        {
            this.functionBar = new SpreadSheetFunctionBar(); 
            this.dataGrid = new DataGridViewSpreadsheet();

            this.SuspendLayout();
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.functionBar);

            //
            // functionBar
            //
            this.functionBar.Dock = DockStyle.Top;
            this.functionBar.Location = new System.Drawing.Point(0, 0);
            this.functionBar.Size = new System.Drawing.Size(600, 30);
            this.functionBar.EditFormulaClick += new EventHandler(this.OnEditFormulaClick);
            this.functionBar.RedoClick += new EventHandler(this.OnRedoMenuClick);
            this.functionBar.UndoClick += new EventHandler(this.OnUndoMenuClick);
            this.functionBar.TextChanged += new SpreadSheetFunctionBar.TextChangedEventHandler(this.OnTextChanged);
            this.functionBar.PassedOnKeyDown += new KeyEventHandler(this.FunctionKeyDown);

            //
            // dataGrid
            //
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Size = new System.Drawing.Size(600, 600);
            this.dataGrid.DoubleClick += new EventHandler(this.OnDoubleClick);
            this.dataGrid.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.OnCellBeginEdit);
            this.dataGrid.SelectionChanged += new EventHandler(this.OnSelectionChanged);
            this.dataGrid.HandleUndoRedoEvent += new UndoRedoEventHandler(this.UnhandledUndoRedoEvent);
            this.dataGrid.UnhandledUndoEvent += new UnhandledUndoRedoCommandEventHandler(this.HandleUndoCommand);
            this.dataGrid.UnhandledRedoEvent += new UnhandledUndoRedoCommandEventHandler(this.HandleRedoCommand);
            this.dataGrid.RebuildRequired += new EventHandler(this.RebuildRequired);
            this.dataGrid.EditFormula += new EventHandler(this.OnEditFormulaClick);
            this.dataGrid.ContextMenuOpening += new CancelEventHandler(this.ContextMenuOpening);
            this.dataGrid.PasteSpecial += new DataGridViewSpreadsheet.PasteSpecialEventHandler(this.PasteSpecial);
            // SpreadFormulaGrid
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpreadFormulaGrid";
            this.Size = new System.Drawing.Size(649, 316);
            this.Dock = DockStyle.Fill;
            this.ResumeLayout(false);
        }
    }
}
