using System;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface.DataGridViewControls
{
    /// <summary>
    /// The Function bar, displayed above a spreadsheet, containing undo/redo buttons and a formula edit box 
    /// that can display the formula associated with a cell in the spreadsheet.
    /// </summary>
    public class SpreadSheetFunctionBar : Panel
    {
        /// <summary>
        /// the textboxes that contain the cell name and associated formula.
        /// </summary>
        private TextBox textBoxKey,textBoxValue;

        /// <summary>
        /// the formula edit button
        /// </summary>
        private Button buttonFormulaEdit;

        /// <summary>
        /// the common undo and redo buttons
        /// </summary>
        private Button buttonUndo, buttonRedo;

        /// <summary>
        /// the tool tip permitting the undo and redo buttons to be
        /// multi-functional.
        /// </summary>
        private ToolTip toolTip;

        /// <summary>
        /// set textBoxValue
        /// </summary>
        public string Value
        {
            // Write-only. Setting it never raises TextChanged, which fires only on Return or
            // Leave.
            set { textBoxValue.Text = value; }
        }

        /// <summary>
        /// The Redo event fired off from the function bar.
        /// </summary>
        public event EventHandler RedoClick;

        /// <summary>
        /// The Undo event fired off from the function bar.
        /// </summary>
        public event EventHandler UndoClick;

        /// <summary>
        /// The function that gets evaluted using the formula when the
        /// toolbar's formula editor button is pressed.
        /// </summary>
        public event EventHandler EditFormulaClick;

        /// <summary>
        /// an event handler for when the text box within the panel is changed
        /// and undone.
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_e"></param>
        public delegate void TextChangedEventHandler(object _sender, TextChangedEventArgs _e);

        /// <summary>
        /// The event wrapper fired off when the formula value is changed.
        /// </summary>
        public event TextChangedEventHandler TextChanged;


        /// <summary>
        /// KeyDown passthrough event to the extended (Spreadsheet) datagrid.
        /// </summary>
        public event KeyEventHandler PassedOnKeyDown;

        /// <summary>
        /// This class encapsulates the event arguments called when the function bar's text box
        /// is changed in an undo/redo event.
        /// </summary>
        public class TextChangedEventArgs : EventArgs
        {
            /// <summary>
            /// the text created as the text box value is changed.
            /// </summary>
            private string m_newText;

            /// <summary>
            /// default constructor
            /// </summary>
            /// <param name="_newText">the new text.</param>
            public TextChangedEventArgs(string _newText)
            {
                m_newText = _newText;
            }

            /// <summary>
            /// gets the new text.
            /// </summary>
            public string NewText
            {
                get { return m_newText;  }
            }
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        public SpreadSheetFunctionBar()
        {
            InitializeComponents();
            // The shared UndoRedo instance keeps a reference to this bar through this
            // subscription.
            UndoRedo.Instance.UndoRedoChanged += new EventHandler(OnUndoRedoChanged);
            // Called once with null arguments so the buttons and hints match the history before
            // any change is reported.
            OnUndoRedoChanged(this, null);
        }

        /// <summary>
        /// sets the formula value extracted from a particular cell in a datagrid.
        /// </summary>
        /// <param name="_cellValue">the cell value that can be extracted</param>
        public void SetValue(FunctionEditCellValue _cellValue)
        {
            if (_cellValue != null)
            {
                textBoxKey.Text = _cellValue.Key;
                textBoxValue.Text = _cellValue.Value;
                buttonFormulaEdit.Enabled = _cellValue.FunctionEditable;
                textBoxValue.ReadOnly = _cellValue.ReadOnly;
            }
            else
            {
                // With no cell, the name and formula are blanked, the formula editor is disabled,
                // and typing is blocked.
                textBoxKey.Text = string.Empty;
                textBoxValue.Text = string.Empty;
                buttonFormulaEdit.Enabled = false;
                textBoxValue.ReadOnly = true;
            }
        }

        /// <summary>
        /// Initialises the components on the form
        /// </summary>
        private void InitializeComponents()
        {
            this.textBoxKey = new TextBox();
            this.textBoxValue = new TextBox();
            this.buttonFormulaEdit = new Button();
            this.buttonUndo = new Button();
            this.buttonRedo = new Button();
            this.toolTip = new ToolTip();

            // 
            // textBoxKey
            // 
            this.textBoxKey.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Location = new Point( 0, 2);
            this.textBoxKey.Size = new System.Drawing.Size(300, 23);
            this.textBoxKey.ReadOnly = true;
            // 
            // textBoxValue
            // 
            this.textBoxValue.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.textBoxValue.Name = "textBoxValue";
            // This start position is read by the first OnResize, which computes the key box width
            // from it.
            this.textBoxValue.Location = new Point(420, 2);
            this.textBoxValue.Size = new System.Drawing.Size(300, 23);
            this.textBoxValue.KeyDown += new KeyEventHandler(this.OnKeyDown);
            this.textBoxValue.Leave += new EventHandler(this.OnLeave);
            // 
            // buttonFormulaEdit
            // 
            this.buttonFormulaEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.buttonFormulaEdit.Name = "buttonFormulaEdit";
            this.buttonFormulaEdit.Location = new Point(60, 0);
            this.buttonFormulaEdit.Size = new Size(25, 25);
            this.buttonFormulaEdit.Text = "";
            this.buttonFormulaEdit.Image = Resources.Edit_Function;
            this.buttonFormulaEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonFormulaEdit.FlatAppearance.BorderSize = 0;
            this.buttonFormulaEdit.Click += new EventHandler(OnEditFormulaClick);
            // 
            // buttonUndo
            // 
            this.buttonUndo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Location = new Point(0, 0);
            this.buttonUndo.Size = new Size(25, 25);
            this.buttonUndo.Text = "";
            this.buttonUndo.Image = Resources.Edit_UndoHS;
            this.buttonUndo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUndo.FlatAppearance.BorderSize = 0;
            this.buttonUndo.Click += new EventHandler(OnUndoClick);
            // 
            // buttonRedo
            // 
            this.buttonRedo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.buttonRedo.Name = "buttonRedo";
            this.buttonRedo.Location = new Point(26, 0);
            this.buttonRedo.Size = new Size(25, 25);
            this.buttonRedo.Text = "";
            this.buttonRedo.Image = Resources.Edit_RedoHS;
            this.buttonRedo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRedo.FlatAppearance.BorderSize = 0;
            this.buttonRedo.Click += new EventHandler(OnRedoClick);
            //
            // toolTip
            //
            toolTip.StripAmpersands = true;
            // These labels hold only until the constructor calls OnUndoRedoChanged, which replaces
            // them with the history's hints.
            toolTip.SetToolTip(this.buttonUndo, "Undo");
            toolTip.SetToolTip(this.buttonRedo, "Redo");
            toolTip.SetToolTip(this.buttonFormulaEdit, "Formula Editor");
            // 
            // SpreadSheetFunctionBar
            // 
            this.Dock = DockStyle.Top;
            this.Location = new Point( 0, 0);
            this.Size = new Size(600, 28);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.buttonFormulaEdit);
            this.Controls.Add(this.buttonUndo);
            this.Controls.Add(this.buttonRedo);
            this.Resize += new EventHandler(OnResize);
        }

        /// <summary>
        /// Handles the OnResize event by dynamically relaying out the form.
        /// </summary>
        /// <param name="_sender">the resize event sender</param>
        /// <param name="_e">the resize event parameters</param>
        private void OnResize(object _sender, EventArgs _e)
        {
            textBoxKey.Left = 0;
            // This must read textBoxValue.Left before it is moved below. It is the space the value
            // box had at the last layout.
            int dummyLength = this.Width - (textBoxValue.Left + 2);
            // The key box changes by however far that space differs from 100 px, kept within
            // 30–300 px. Width 600 from the start: space 178, key stays 300, value box at 387 is
            // 211 px wide. Resizing to 400: space 11, key 211, value box 100 px.
            textBoxKey.Width = Math.Max(30, Math.Min(300, (textBoxKey.Width - (100 - dummyLength))));
            // The 87 px gap holds the three 25 px buttons at +5, +31 and +57, which end at +82.
            textBoxValue.Left = textBoxKey.Right + 87;
            textBoxValue.Width = this.Width - (textBoxValue.Left + 2);
            buttonUndo.Left = textBoxKey.Right + 5;
            buttonRedo.Left = textBoxKey.Right + 31;
            buttonFormulaEdit.Left = textBoxKey.Right + 57;
        }

        /// <summary>
        /// Handles the OnRedoClick event when the Redo button is clicked in the datagrid
        /// </summary>
        /// <param name="_sender">the Redo event sender</param>
        /// <param name="_e">the Redo event parameters</param>
        private void OnRedoClick(object _sender, EventArgs _e)
        {
            if (this.RedoClick != null)
            {
                // The original sender, the button, is passed on unchanged.
                this.RedoClick(_sender, _e);
            }
        }

        /// <summary>
        /// Handles on Undo click in the datagrid
        /// </summary>
        /// <param name="_sender">the Undo event sender</param>
        /// <param name="_e">the Undo event parameters</param>
        private void OnUndoClick(object _sender, EventArgs _e)
        {
            if (UndoClick != null)
            {
                UndoClick(_sender, _e);
            }
        }

        /// <summary>
        /// Handles the OnEdit formula event in the datagrid
        /// </summary>
        /// <param name="_sender">the OnEdit event sender</param>
        /// <param name="_e">the OnEdit event parameters</param>
        private void OnEditFormulaClick(object _sender, EventArgs _e)
        {
            if (EditFormulaClick != null)
            {
                EditFormulaClick(_sender, _e);
            }
        }

        /// <summary>
        /// Handles the TextChanged event in the datagrid
        /// </summary>
        /// <param name="_sender">the TextChanged event sender</param>
        /// <param name="_e">the TextChanged event parameters</param>
        private void OnTextChanged(object _sender, EventArgs _e)
        {
            if (TextChanged != null)
            {
                // This carries the box's whole current text and fires even if nothing was typed.
                TextChanged(_sender, new TextChangedEventArgs(textBoxValue.Text));
            }
        }

        /// <summary>
        /// KeyDown (within function bar) sender/handler
        /// </summary>
        /// <param name="_sender">the sender</param>
        /// <param name="_e">the event args</param>
        private void OnKeyDown(object _sender, KeyEventArgs _e)
        {
            if (_e.KeyCode == Keys.Return)
            {
                // Return commits the text and is marked handled, so it goes no further.
                _e.Handled = true;
                OnTextChanged(_sender, _e);
            }
            if (_e.KeyCode == Keys.Down)
            {
                _e.Handled = true;
                if (PassedOnKeyDown != null)
                {
                    // New arguments are built, so modifier keys held with the arrow are not passed
                    // on.
                    PassedOnKeyDown(_sender, new KeyEventArgs(Keys.Down));
                }
            }
            if (_e.KeyCode == Keys.Up)
            {
                _e.Handled = true;
                if (PassedOnKeyDown != null)
                {
                    PassedOnKeyDown(_sender, new KeyEventArgs(Keys.Up));
                }
            }
        }

        /// <summary>
        /// OnLeave (from the columns in the datagrid) handler
        /// </summary>
        /// <param name="_sender">the event sender</param>
        /// <param name="_e">the event parameters</param>
        private void OnLeave(object _sender, EventArgs _e)
        {
            // Leaving the box also commits, so clicking away applies the typed text.
            OnTextChanged(_sender, _e);
        }

        /// <summary>
        /// Actually updates the undo/redo buttons
        /// </summary>
        /// <param name="_sender">the system sender</param>
        /// <param name="_e">the commands provided by the system</param>
        private void OnUndoRedoChanged(object _sender, EventArgs _e)
        {
            buttonUndo.Enabled = UndoRedo.Instance.CanUndo;
            buttonRedo.Enabled = UndoRedo.Instance.CanRedo;
            // The tooltips show the history's hints instead of the fixed labels set at start-up.
            toolTip.SetToolTip(buttonUndo, UndoRedo.Instance.UndoHint);
            toolTip.SetToolTip(buttonRedo, UndoRedo.Instance.RedoHint);
        }

        /// <summary>
        /// Releases the subscription to the shared undo history when the bar is disposed.
        /// </summary>
        /// <param name="disposing">true when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UndoRedo.Instance.UndoRedoChanged -= new EventHandler(OnUndoRedoChanged);
            }
            base.Dispose(disposing);
        }
    }
}
