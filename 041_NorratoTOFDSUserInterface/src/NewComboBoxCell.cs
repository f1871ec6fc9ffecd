/*
 * A text-box grid cell that edits its value with a ComboBox. When editing starts,
 * InitializeEditingControl fetches the grid's NewComboBox editing control and, on the cell's first
 * edit, takes items and style from the owning DataGridViewNewCombBoxColumn. It then loads these
 * into the control and sets its text. The nested NewComboBox implements
 * IDataGridViewEditingControl: any selection or text change flags it as changed and marks the
 * grid's current cell dirty, and the grid reads the edited value back through
 * EditingControlFormattedValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    public class NewComboBoxCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Extended combo box control.
        /// </summary>
        private class NewComboBox : ComboBox, IDataGridViewEditingControl
        {
            public NewComboBox()
            {
                EditingControlValueChanged = false;
                this.SelectedIndexChanged += OnSelectedIndexChanged;
                this.TextChanged += OnTextChanged;
            }

            /// <summary>
            /// We need to update the value as soon as the selection changes.
            /// </summary>
            private void OnSelectedIndexChanged( object sender, EventArgs e )
            {
                // The flag is set and the cell marked dirty at once, so the grid treats the edit
                // as uncommitted and can raise CurrentCellDirtyStateChanged before the cell loses
                // focus.
                EditingControlValueChanged = true;

                if ( EditingControlDataGridView != null )
                    EditingControlDataGridView.NotifyCurrentCellDirty( true );
            }

            /// <summary>
            /// We need to update the value as the text changes.
            /// </summary>
            private void OnTextChanged( object sender, EventArgs e )
            {
                EditingControlValueChanged = true;

                if ( EditingControlDataGridView != null )
                    EditingControlDataGridView.NotifyCurrentCellDirty( true );
            }

            #region IDataGridViewEditingControl Members

            /// <summary>
            /// Update the control's fonts to match the cell's styling
            /// </summary>
            public void ApplyCellStyleToEditingControl( DataGridViewCellStyle dataGridViewCellStyle )
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                BackColor = dataGridViewCellStyle.BackColor;
            }

            /// <summary>
            /// When no case claims a key, the result is the inverse of the grid's flag: keys the
            /// grid wants go to the grid, and all others stay with the combo box.
            /// </summary>
            public bool EditingControlWantsInputKey( Keys keyData, bool dataGridViewWantsInputKey )
            {
                // Let the combo box handle the editing keystrokes
                switch ( keyData & Keys.KeyCode )
                {
                    case Keys.Delete:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.Left:
                    case Keys.Right:
                        return true;

                    // Page Down and Page Up stay with the combo box only after the value has
                    // changed; before that they fall through to the default rule.
                    case Keys.Next:
                    case Keys.Prior:

                        if ( EditingControlValueChanged == true )
                            return true;
                        else
                            break;
                }

                // otherwise return the DataGridView's wants input flag
                return !dataGridViewWantsInputKey;
            }

            /// <summary>
            /// Return the formatted value
            /// </summary>
            public object GetEditingControlFormattedValue( DataGridViewDataErrorContexts context )
            {
                return EditingControlFormattedValue;
            }

            /// <summary>
            /// Prepare the control for editing
            /// </summary>
            public void PrepareEditingControlForEdit( bool selectAll )
            {
                
            }

            /// <summary>
            /// Return the data grid view
            /// </summary>
            public DataGridView EditingControlDataGridView { get; set; }

            /// <summary>
            /// Return The Control's formatted value 
            /// </summary>
            public object EditingControlFormattedValue
            {
                get
                {
                    // In DropDown style the typed text is the value. In any other style it is the
                    // selected item's string, or "" when nothing is selected.
                    if ( DropDownStyle == ComboBoxStyle.DropDown )
                        return Text;
                    else
                    {
                        if ( SelectedItem == null )
                            return "";
                        
                        return SelectedItem.ToString();
                    }
                }
                set
                {
                    int index = 0;

                    // Items are matched with == on object, which compares references, so an equal
                    // string held in a different instance is not found. With no match the value's
                    // text is set; otherwise the item is selected. Example: items "A" and "B" and
                    // the same "B" instance select index 1.
                    for ( index = 0; index < Items.Count; ++index )
                    {
                        if ( Items[index] == value )
                            break;
                    }

                    if ( index == Items.Count )
                        Text = value.ToString();
                    else
                        SelectedIndex = index;
                }
            }

            /// <summary>
            /// Return the row index
            /// </summary>
            public int EditingControlRowIndex { get; set; }

            /// <summary>
            /// Return whether the control's value has changed
            /// </summary>
            public bool EditingControlValueChanged { get; set; }

            /// <summary>
            /// Return the cursor to be used when the mouse passes over the edit panel
            /// </summary>
            public Cursor EditingPanelCursor
            {
                get { return Cursors.IBeam; }
            }

            /// <summary>
            /// Return whether the control need its position recomputed when its value changes
            /// </summary>
            public bool RepositionEditingControlOnValueChange
            {
                get { return false; }
            }

            #endregion
        }

        #region Class Variables
        private List<Object> items;
        private ComboBoxStyle style;
        /// <summary>
        /// False until InitializeEditingControl first takes the column's items and style. Later
        /// edits skip that step and keep the cell's own values.
        /// </summary>
        private bool bInit;
        #endregion

        #region Constructor
        public NewComboBoxCell()
        {
            items = new List<object>();
            // A cell starts with DropDownList until it takes the column's style on its first edit.
            style = System.Windows.Forms.ComboBoxStyle.DropDownList;
            bInit = false;
        }

        public override void InitializeEditingControl( int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle )
        {
            base.InitializeEditingControl( rowIndex, initialFormattedValue, dataGridViewCellStyle );

            // The grid creates its editing control from EditType, so this cast gives the
            // NewComboBox. The rest runs only when the owning column is a
            // DataGridViewNewCombBoxColumn.
            NewComboBox editingControl = DataGridView.EditingControl as NewComboBox;

            DataGridViewColumn oColumn = OwningColumn;

            if ( oColumn is DataGridViewNewCombBoxColumn )
            {
                DataGridViewNewCombBoxColumn comboColumn = oColumn as DataGridViewNewCombBoxColumn;

                if ( !bInit )
                {
                    items.Clear();
                    items.AddRange( comboColumn.Items );
                    style = comboColumn.DropDownStyle;

                    bInit = true;
                }

                // The grid can reuse its editing control across cells, so its items are cleared
                // and reloaded from this cell's list on every edit.
                editingControl.Items.Clear();
                editingControl.Items.AddRange( items.ToArray() );
                editingControl.DropDownStyle = style;

                try
                {
                    // A null initial value shows empty text. Exceptions from setting Text are
                    // swallowed, leaving the items and style already loaded.
                    if ( initialFormattedValue == null )
                        editingControl.Text = "";
                    else
                        editingControl.Text = initialFormattedValue.ToString();
                }
                catch
                {
                }
            }
        }

        public override Type EditType
        {
            get
            {
                // Return the type of the editing control that NewComboBoxCell uses 
                return typeof( NewComboBox );
            }
        }

        public virtual List<object> Items
        {
            get 
            { 
                return items; 
            }
            set 
            { 
                items = value; 
            }
        }

        public virtual ComboBoxStyle DropDownStyle
        {
            get
            {
                return style;
            }

            set
            {
                style = value;
            }
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// Only True gives true; False and NotSet both give false.
        /// </summary>
        protected static bool BoolFromTri( DataGridViewTriState tri )
        {
            if ( tri == DataGridViewTriState.True )
                return true;
            
            return false;
        }
        #endregion
    }
}
