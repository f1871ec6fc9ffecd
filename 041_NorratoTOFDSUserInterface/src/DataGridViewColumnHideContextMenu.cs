/*
 * Adds a right-click "Columns" menu to a DataGridView that shows or hides every column except
 * column 0, and stores both visibility and column order through UserManager. The constructor hooks
 * the grid's MouseDown, and CreateContextMenu builds the menu. Setting GridKey applies the saved
 * visibility and display order, each check change writes a visibility string back, and Dispose
 * stores the display order. A visibility string holds one '1' or '0' per column starting at column
 * 1; the order string is comma-separated DisplayIndex values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    public class DataGridViewColumnHideContextMenu : IDisposable
    {
        #region Constants...

        /// <summary>
        /// User readable parts of the context menu
        /// </summary>
        private enum ColumnContextMenuItems
        {
            Columns = 0,    //!< Columns drop-down menu item
            EnableAll,      //!< Enable All drop-down menu sub-item
        }

        #endregion

        #region Class Variables...

        /// <summary>
        /// Name of the key in the registry
        /// </summary>
        private string m_sGridKey;

        #endregion

        #region Public Members...

        /// <summary>
        /// The grid must be set before GridKey, ColumnVisibilities or SetColumnsVisibility are
        /// used, since they dereference it without a null check.
        /// </summary>
        public DataGridView DataGrid { get; set; }

        /// <summary>
        /// Get the context menu strip
        /// </summary>
        public ContextMenuStrip ContextMenu { get { return m_contextMenuStrip; } }

        /// <summary>
        /// Get the default value for a 'visible' column
        /// </summary>
        public string DefaultVisible
        {
            // Built from the grid's current visibility and cached once non-empty, skipping column
            // 0. Example: four columns where 1 and 3 are visible and 2 is hidden give "101". A
            // one-column grid leaves it empty, so it is rebuilt on every read.
            get
            {
                if ( m_defaultValue == string.Empty )
                {
                    for ( int i = 0; i < DataGrid.ColumnCount - 1; ++i )
                        m_defaultValue += DataGrid.Columns[i+1].Visible ? "1" : "0";
                }

                return m_defaultValue;
            }
        }

        /// <summary>
        /// Get / Set the grid key prefix
        /// </summary>
        public string GridKey
        {
            get { return m_sGridKey; }
            set
            {
                // Visibility is applied first, already using the new key; the saved column order
                // is restored after it.
                m_sGridKey = value;
                SetColumnsVisibility();

                string sKey = m_sGridKey;

                if ( !string.IsNullOrEmpty( sKey ) && DataGrid.ColumnCount > 0 )
                {
                    // A key carrying the namespace prefix has its first 13 characters removed. The
                    // same trimming is repeated in ColumnVisibilities, UpdateUserConfiguration and
                    // Dispose, so all of them read and write the same names.
                    if ( sKey.StartsWith( "Norrato.TOFDS." ) )
                        sKey = sKey.Substring( 13 );

                    sKey += ".ColumnOrder";

                    string defaultValue = string.Empty;

                    // The current order becomes the default, e.g. three columns with display
                    // indices 0, 2, 1 give "0,2,1,". RemoveEmptyEntries drops the trailing comma
                    // when it is read back.
                    for ( int i = 0; i < DataGrid.Columns.Count; i++ )
                        defaultValue = defaultValue + DataGrid.Columns[i].DisplayIndex.ToString() + ",";

                    UserManager.AddDefaultUserConfigurationValue( sKey, defaultValue );

                    string[] displayIndex = UserManager.GetUserConfigValue( sKey ).Split( new   char[]{','}, StringSplitOptions.RemoveEmptyEntries);

                    // Entry i is applied to column i. Entries beyond the column count, and display
                    // indices not below ColumnCount, are ignored.
                    for ( int i = 0; i < displayIndex.Length && i < DataGrid.ColumnCount; ++i )
                        if ( Convert.ToInt32( displayIndex[i] ) < DataGrid.ColumnCount )
                            DataGrid.Columns[i].DisplayIndex = Convert.ToInt32( displayIndex[i] );
                }
            }
        }

        /// <summary>
        /// Get / Set the visible status of he columns associated with this grid key prefix
        /// </summary>
        public string ColumnVisibilities
        {
            // Returns an empty string when there is no key or no columns. Otherwise it returns the
            // stored string under the trimmed key itself, with no suffix, with DefaultVisible
            // registered as its default.
            get
            {
                string sKey = m_sGridKey;
                string sVisibilities = string.Empty;

                if ( !string.IsNullOrEmpty( sKey ) && DataGrid.ColumnCount > 0 )
                {
                    if ( sKey.StartsWith( "Norrato.TOFDS." ) )
                        sKey = sKey.Substring( 13 );

                    UserManager.AddDefaultUserConfigurationValue( sKey, DefaultVisible );
                    sVisibilities = UserManager.GetUserConfigValue( sKey );
                }

                return sVisibilities;
            }
        }

        /// <summary>
        /// Create the context menu
        /// </summary>
        public ContextMenuStrip CreateContextMenu()
        {
            if ( DataGrid == null )
                return null;

            m_contextMenuStrip = new ContextMenuStrip();

            // The Columns item is added only when there is more than one column, since column 0
            // never gets an entry; otherwise the returned strip is empty.
            if ( DataGrid.Columns.Count > 1 && DataGrid.Columns[0].HeaderCell != null )
            {
                m_contextMenuStrip.Items.Add( CreateToolStripMenuItem() );
                m_contextMenuStrip.Renderer = new MarkupRenderer();
            }

            return m_contextMenuStrip;
        }

        /// <summary>
        /// Sets the visible attribute of each column based on the user registry setting
        /// </summary>
        public void SetColumnsVisibility()
        {
            string columnVisibility = ColumnVisibilities;

            // Character i controls column i + 1, and anything other than '1' hides it. A shorter
            // string leaves the remaining columns unchanged, and extra characters are ignored.
            for ( int i = 0; i < columnVisibility.Length && i < DataGrid.ColumnCount - 1; ++i )
                DataGrid.Columns[i + 1].Visible = ( columnVisibility[i] == '1' );
        }

        #endregion

        #region Local Data...

        private ContextMenuStrip   m_contextMenuStrip = new ContextMenuStrip();
        private string             m_defaultValue = string.Empty;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Private, so an instance cannot be created without a grid to hook.
        /// </summary>
        private DataGridViewColumnHideContextMenu()
        {
        }

        public DataGridViewColumnHideContextMenu( DataGridView _dataGrid )
        {
            DataGrid = _dataGrid;

            DataGrid.MouseDown += new MouseEventHandler( DataGrid_MouseDown );
        }

        #endregion
        
        #region Event Handlers

        /// <summary>
        /// Mouse down handler on grid
        /// </summary>
        private void DataGrid_MouseDown( object sender, MouseEventArgs e )
        {
            // Only a right click on a column header resyncs the check marks with the grid's
            // current column visibility.
            if ( e.Button == MouseButtons.Right && 
                 DataGrid.HitTest( e.X, e.Y ).Type == DataGridViewHitTestType.ColumnHeader )
            {
                SetToolStripMenuItems();
            }
        }

        /// <summary>
        /// Column clicked event handler
        /// </summary>
        void OnColumnSelected( object sender, EventArgs e )
        {
            ToolStripMenuItem    menuItem = (ToolStripMenuItem)sender;
            ToolStrip            strip = menuItem.Owner;
            // Tag holds the grid column index set in CreateToolStripMenuItem. With CheckOnClick,
            // Checked has already been toggled by the time Click runs.
            int                  iTag = (int)menuItem.Tag;

            DataGrid.Columns[iTag].Visible = menuItem.Checked;

            strip.Show();
            string str = string.Empty;

            // Only check-on-click items are counted, so the separator and Enable All are skipped.
            // The string therefore lines up with columns 1 onward, e.g. "101" for three column
            // entries.
            for ( int i = 0; i != strip.Items.Count; ++i )
            {
                if(strip.Items[i] is ToolStripMenuItem && ((ToolStripMenuItem)(strip.Items[i])).CheckOnClick)
                     str += ((ToolStripMenuItem)(strip.Items[i])).Checked ? "1" : "0";
            }
            
            UpdateUserConfiguration( str );
        }

        /// <summary>
        /// Enable all columns in the grid
        /// </summary>
        void OnColumnsEnableAll( object sender, EventArgs e )
        {
            ToolStrip     strip = ((ToolStripMenuItem)sender).Owner;
            string        str = string.Empty;

            foreach ( ToolStripItem item in strip.Items )
            {
                // Uses the same filter as OnColumnSelected, so the all-'1' string has one
                // character per column entry.
                if ( item is ToolStripMenuItem && ( (( ToolStripMenuItem )item).CheckOnClick) )
                {
                    (( ToolStripMenuItem )item).Checked = true;
                    DataGrid.Columns[( int )item.Tag].Visible = true;
                    str += "1";
                }
            }

            strip.Show();
            UpdateUserConfiguration( str );
        }

        /// <summary>
        /// Menu strip dropdown closed event handler
        /// </summary>
        void OnColumnsDropDownClosed( object sender, EventArgs e )
        {
            try
            {
                // Closing the Columns drop-down turns AutoClose back on and shows the owning
                // context menu again. If the owner is not a ContextMenuStrip, the cast throws and
                // the exception is traced and swallowed.
                if ( sender is ToolStripMenuItem )
                {
                    ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).AutoClose = true;
                    ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).Show();
                }
            }
            catch(Exception ex)
            {
                Tracer.Exception( ex );
            }
        }

        /// <summary>
        /// Menu strip dropdown opened event handler
        /// </summary>
        void OnColumnsDropDownOpened( object sender, EventArgs e )
        {
            try
            {
                // While the drop-down is open, the owning context menu's AutoClose is off, so
                // toggling column entries does not close it.
                if ( sender is ToolStripMenuItem )
                    ((ContextMenuStrip)((ToolStripMenuItem)sender).Owner).AutoClose = false;
            }
            catch ( Exception ex )
            {
                Tracer.Exception( ex );
            }
        }

        #endregion

        #region Utility functions

        /// <summary>
        /// Creates a new ToolStripMenuItem
        /// </summary>
        private ToolStripMenuItem CreateToolStripMenuItem()
        {
            // Create the Columns drop down menu item
            ToolStripMenuItem columnsMenuItem = new ToolStripMenuItem( Localization.EnumString(ColumnContextMenuItems.Columns) );

            // For each column, add a drop down menu item for that column
            for ( int i = 1; i < DataGrid.Columns.Count; ++i )
            {
                // The header text, markup included, is kept for MarkupRenderer, while the item's
                // Text is tag-free.
                ToolStripMenuItem item = new MarkupToolStripMenuItem( DataGrid.Columns[i].HeaderText, null, new EventHandler( OnColumnSelected ) );
                item.CheckOnClick = true;
                item.Checked = DataGrid.Columns[i].Visible;
                // Tag is the grid column index, read back by OnColumnSelected, OnColumnsEnableAll
                // and SetToolStripMenuItems.
                item.Tag = i;

                columnsMenuItem.DropDownItems.Add( item );
            }

            // Add a separator between individual columns and the Enable All command
            columnsMenuItem.DropDownItems.Add( new ToolStripSeparator() );

            // Enable All is a plain item with no CheckOnClick and no Tag, which is how the
            // handlers and SetToolStripMenuItems tell it apart from column entries.
            columnsMenuItem.DropDownItems.Add( Localization.EnumString(ColumnContextMenuItems.EnableAll), null, new EventHandler( OnColumnsEnableAll ) );
            columnsMenuItem.DropDownOpened += new EventHandler( OnColumnsDropDownOpened );
            columnsMenuItem.DropDownClosed += new EventHandler( OnColumnsDropDownClosed );

            return columnsMenuItem;
        }



        /// <summary>
        /// Set the context menu item's status to reflect grid's item visibility
        /// </summary>
        private void SetToolStripMenuItems()
        {
            if ( m_contextMenuStrip.Items.Count > 0 )
            {
                foreach ( ToolStripItem item in m_contextMenuStrip.Items )
                {
                    // The Columns item is found by its localized text, so this must match the text
                    // CreateToolStripMenuItem used.
                    if ( item.Text == Localization.EnumString( ColumnContextMenuItems.Columns ) )
                    {
                        foreach ( ToolStripItem dropDownItem in ( item as ToolStripMenuItem ).DropDownItems )
                        {
                            // The separator and Enable All fail these checks, so only tagged
                            // column entries are updated.
                            if ( dropDownItem is ToolStripMenuItem && dropDownItem.Tag != null )
                            {
                                ToolStripMenuItem subItem = dropDownItem as ToolStripMenuItem;

                                if ( subItem.Tag is int )
                                {
                                    int iTag = ( int )subItem.Tag;
                                    subItem.Checked = DataGrid.Columns[iTag].Visible;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the users registry to reflect the grid's column visibility
        /// </summary>
        private void UpdateUserConfiguration( string sRegistryValue )
        {
            // Writes under the same trimmed key that ColumnVisibilities reads. Nothing is saved
            // when GridKey is null or empty.
            string sKey = GridKey;

            if ( !string.IsNullOrEmpty( sKey ) )
            {
                if ( sKey.StartsWith( "Norrato.TOFDS." ) )
                    sKey = sKey.Substring( 13 );

                UserManager.SetUserConfigValue( sKey, sRegistryValue );
            }
        }
        #endregion

        /// <summary>
        /// Custom renderer to handle the show of superscipt characters in each field of the context menu
        /// </summary>
        class MarkupRenderer : ToolStripProfessionalRenderer
        {
            protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e )
            {
                // Markup items are drawn in black from InnerText; every other item uses the
                // professional renderer's normal text drawing.
                if ( e.Item is MarkupToolStripMenuItem )
                    MarkupText.DrawMarkup( e.Graphics, ( ( MarkupToolStripMenuItem )e.Item ).InnerText, e.TextFont, ContentAlignment.MiddleLeft, Brushes.Black, e.TextRectangle );
                else
                    base.OnRenderItemText( e );
            }
        }

        /// <summary>
        /// Utility object to hold rich (markup) text
        /// </summary>
        class MarkupToolStripMenuItem : ToolStripMenuItem
        {
            public string InnerText;

            public MarkupToolStripMenuItem( string text, System.Drawing.Image img, System.EventHandler evt )
                : base( text, img, evt )
            {
                InnerText = text;
                // Example: "m<sup>2</sup>" stays as is in InnerText while Text becomes "m2". Only
                // the sup, sub and bold tags are removed.
                this.Text = text.Replace( "<sup>", "" ).Replace( "</sup>", "" ).Replace( "<sub>", "" ).Replace( "</sub>", "" ).Replace("<bold>", "").Replace("</bold>", "");
            }
        }

        #region IDisposable Interface

        public void Dispose()
        {
            // Stores the display order, e.g. "0,2,1,", under the ".ColumnOrder" key that the
            // GridKey setter reads. Nothing is written without a key.
            string str = string.Empty;

            for (int i = 0; i < DataGrid.Columns.Count; i++)
                str = str + DataGrid.Columns[i].DisplayIndex.ToString() + ",";

            string key = GridKey;

            if (!string.IsNullOrEmpty(key))
            {
                if (key.StartsWith("Norrato.TOFDS."))
                    key = key.Substring(13);

                key += ".ColumnOrder";

                UserManager.SetUserConfigValue( key , str );
            }
        }
        #endregion
    }
}
