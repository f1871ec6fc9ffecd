/*
 * Defines a grid column whose cells are NewComboBoxCell and holds one item list and drop-down
 * style for them. Setting Items or DropDownStyle stores the value and hands it to the cell
 * template, so new cells inherit it. It then walks every row through SharedRow to push the value
 * into this column's cell. NewComboBoxCell reads the column's values when a cell is first edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Norrato.TOFDS.UserInterface
{
    public class DataGridViewNewCombBoxColumn : DataGridViewColumn
    {
        #region Class Variables
        private List<Object> items;
        /// <summary>
        /// Holds the enum's default, ComboBoxStyle.Simple, until DropDownStyle is set, and cells
        /// take it from here on first edit.
        /// </summary>
        private ComboBoxStyle style;
        #endregion

        #region Constructor
        public DataGridViewNewCombBoxColumn()
            : base( new NewComboBoxCell() )
        {
            items = new List<object>();
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// Maps false to False and true to True; NotSet is never returned.
        /// </summary>
        static private DataGridViewTriState TriBool( bool value )
        {
            if ( !value )
                return DataGridViewTriState.False;
            else
                return DataGridViewTriState.True;
        }
        #endregion

        #region Overides
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // A null template is accepted, but any cell type not derived from NewComboBoxCell
            // throws InvalidCastException.
            set
            {
                // Ensure that the cell used for the template is a NewComboBoxCell.
                if ( value != null &&
                    !typeof( NewComboBoxCell ).IsAssignableFrom( value.GetType() ) )
                {
                    throw new InvalidCastException( "Cell type is not based upon the NewComboBoxCell." );
                }
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Returns the column's own list instance, which NewComboBoxCell reads when one of its
        /// cells is first edited.
        /// </summary>
        public virtual List<object> Items
        {
            get 
            { 
                return items; 
            }
            set
            {
                // The test compares references, so assigning the same list again does nothing, and
                // items added to the list in place are not pushed to the cells.
                if ( items != value )
                {
                    // Remember the value.
                    items = value;

                    // Update templates.
                  ( CellTemplate as NewComboBoxCell ).Items = value;

                    // Update shared rows.
                    if ( DataGridView != null &&
                        DataGridView.Rows != null )
                    {
                        DataGridViewRowCollection rows = DataGridView.Rows;
                        DataGridViewCell comboCell;

                        int iRows = rows.Count;

                        for ( int i = 0; i < iRows; ++i )
                        {
                            // Only the NewComboBoxCell in this column gets this list, not the
                            // cells of other columns.
                            for ( int j = 0; j < DataGridView.ColumnCount; ++j )
                            {
                                // SharedRow returns the row without unsharing it, so this loop
                                // updates cells without creating per-row copies.
                                comboCell = rows.SharedRow( i ).Cells[j];

                                // Cells of other columns are visited but left unchanged.
                                if ( j == Index && comboCell is NewComboBoxCell )
                                {
                                    ( ( NewComboBoxCell )comboCell ).Items = value;
                                }
                            }
                        }
                    }
                }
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
                // Cells are updated only when the style actually changes. Like Items, it reaches
                // only the NewComboBoxCell of this column in each row.
                if(style != value)
                {
                    // Remember the value.
                    style = value;

                    // Update templates.
                    ( CellTemplate as NewComboBoxCell ).DropDownStyle = value;

                    // Update shared rows.
                    if ( DataGridView != null &&
                        DataGridView.Rows != null )
                    {
                        DataGridViewRowCollection rows = DataGridView.Rows;
                        DataGridViewCell comboCell;

                        int iRows = rows.Count;

                        for ( int i = 0; i < iRows; ++i )
                        {
                            for ( int j = 0; j < DataGridView.ColumnCount; ++j )
                            {
                                comboCell = rows.SharedRow( i ).Cells[j];

                                if ( j == Index && comboCell is NewComboBoxCell )
                                {
                                    ( ( NewComboBoxCell )comboCell ).DropDownStyle = value;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
