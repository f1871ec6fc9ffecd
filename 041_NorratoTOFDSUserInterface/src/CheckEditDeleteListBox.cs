using System.Collections.Generic;
using System.Windows.Forms;
namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class CheckEditDeleteListBox.
    /// </summary>
    public class CheckEditDeleteListBox : CheckListBox
    {
        #region Fields
        /// <summary>
        /// When true, every item gets the menu. When false, only positions listed in
        /// visibleMenuItemIndicies get it.
        /// </summary>
        private bool enableMenuForAllItems = true;
        /// <summary>
        /// These are positions, not items, and they are not shifted when items are inserted or
        /// removed.
        /// </summary>
        private List<int> visibleMenuItemIndicies = new List<int>();
        /// <summary>
        /// Recorded when the menu opens; both the edit and delete events report it.
        /// </summary>
        int selectedMenuItemIndex = 0;
        #endregion

        /// <summary>
        /// Occurs when [edit item selected event].
        /// </summary>
        public event CheckEditDeleteEventHandler EditItemSelectedEvent;
        /// <summary>
        /// Occurs when [delete item selected event].
        /// </summary>
        public event CheckEditDeleteEventHandler DeleteItemSelectedEvent;

        /// <summary>
        /// Gets or sets a value indicating whether [enable menu for all items].
        /// </summary>
        /// <value><c>true</c> if [enable menu for all items]; otherwise, <c>false</c>.</value>
        public bool EnableMenuForAllItems
        {
            get { return enableMenuForAllItems; }
            set
            {
                enableMenuForAllItems = value;
                // Turning this on clears the list. Turning it off keeps the list, so with an empty
                // list no item gets a menu until positions are enabled.
                if ( enableMenuForAllItems )
                {
                    visibleMenuItemIndicies.Clear();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckEditDeleteListBox" /> class.
        /// </summary>
        public CheckEditDeleteListBox()
        {
            MouseDown += OnListBoxMouseDown;
        }

        /// <summary>
        /// Called when [list box mouse down].
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventArgs">The _event args.</param>
        private void OnListBoxMouseDown( object _sender, MouseEventArgs _eventArgs )
        {
            if ( _eventArgs.Button == MouseButtons.Right )
            {
                // IndexFromPoint gives -1 below the last item, so blank space opens no menu.
                int idx = ( (ListBox)_sender ).IndexFromPoint( _eventArgs.Location );
                if ( idx != -1 )
                {
                    if ( enableMenuForAllItems || visibleMenuItemIndicies.Contains( idx ) )
                    {
                        string selectedText = Items[idx].ToString();
                        ToolStripMenuItem editItem = new ToolStripMenuItem()
                                                         {
                                                             Text =
                                                                 "Edit " +
                                                                 selectedText
                                                         };
                        editItem.Click += EditMenuItem_Click;

                        ToolStripMenuItem deleteItem = new ToolStripMenuItem()
                                                           {
                                                               Text =
                                                                   "Delete " +
                                                                   selectedText
                                                           };
                        deleteItem.Click += DeleteMenuItem_Click;

                        // A new menu is built for each right-click and shown at the cursor.
                        ContextMenuStrip cms = new ContextMenuStrip();
                        ToolStripItem[] items = new ToolStripItem[]
                                                    {
                                                        editItem,
                                                        deleteItem
                                                    };
                        cms.Items.AddRange( items );
                        cms.Show( Cursor.Position );
                        cms.Visible = true;
                        selectedMenuItemIndex = idx;
                    }
                }
            }
        }

        /// <summary>
        /// Edits the menu item_ click.
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventArgs">The _event args.</param>
        private void EditMenuItem_Click( object _sender, System.EventArgs _eventArgs )
        {
            if ( EditItemSelectedEvent != null )
            {
                EditItemSelectedEvent(
                    this, new CheckEditDeleteEventArgs()
                              {
                                  Index = selectedMenuItemIndex
                              } );
            }
        }

        /// <summary>
        /// Handles the Click event of the deleteMenuItem control.
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventArgs">The _event args.</param>
        private void DeleteMenuItem_Click( object _sender, System.EventArgs _eventArgs )
        {
            // Delete takes the position off the enabled list before raising the event. In
            // all-items mode the menu still appears for it.
            DisableMenuForItemIndex( selectedMenuItemIndex );
            if ( DeleteItemSelectedEvent != null )
            {
                DeleteItemSelectedEvent(
                    this, new CheckEditDeleteEventArgs()
                              {
                                  Index = selectedMenuItemIndex
                              } );
            }
        }

        /// <summary>
        /// Enables the menu for item index.
        /// </summary>
        /// <param name="_index">The _index.</param>
        public void EnableMenuForItemIndex( int _index )
        {
            // Enabling even one position switches off all-items mode.
            enableMenuForAllItems = false;
            // Positions outside the current Items, or already listed, are ignored.
            if ( _index >= 0 && _index < Items.Count && !visibleMenuItemIndicies.Contains( _index ) )
            {
                visibleMenuItemIndicies.Add( _index );
            }
        }

        /// <summary>
        /// Enables the menu for item index range.
        /// </summary>
        /// <param name="_indexFrom">The _index from.</param>
        /// <param name="_indexTo">The _index to.</param>
        public void EnableMenuForItemIndexRange( int _indexFrom, int _indexTo )
        {
            // Both ends are inclusive. When _indexFrom is greater than _indexTo nothing runs, and
            // all-items mode is left as it was.
            for ( int iIdx = _indexFrom; iIdx <= _indexTo; iIdx++ )
            {
                EnableMenuForItemIndex( iIdx );
            }
        }

        /// <summary>
        /// Disables the menu for item index.
        /// </summary>
        /// <param name="_index">The _index.</param>
        public void DisableMenuForItemIndex( int _index )
        {
            if ( _index >= 0 && _index < Items.Count && visibleMenuItemIndicies.Contains( _index ) )
            {
                visibleMenuItemIndicies.Remove( _index );
            }
        }
    }
}
