using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// Class CategorizedToolbar.
    /// </summary>
    public partial class CategorizedToolbar : UserControl
    {
        #region "Creation logic"
        /// <summary>
        /// Initializes a new instance of the <see cref="CategorizedToolbar" /> class.
        /// </summary>
        public CategorizedToolbar()
        {
            this.InitializeComponent();
            // Drops the designer's sample panel so that only the options button and the category
            // panels created by Add remain. Every lookup below treats any Panel child as a
            // category.
            this.Controls.Clear();
            this.Controls.Add( this.buttonShowRightClickOptions );
            // A right-click on the control's own background builds the show/hide menu on demand.
            this.MouseDown += OnCreateContextMenu;
        }
        #endregion

        #region "Category logic"
        /// <summary>
        /// Adds the specified item to the toolbar, creating the specified category if required
        /// </summary>
        /// <param name="_category">Category name.</param>
        /// <param name="_newItem">The tool strip item to add.</param>
        public void Add( string _category, ToolStripItem _newItem )
        {
            // Categories are matched by panel Name, which holds the category string. The match is
            // exact and case-sensitive, and the first one wins.
            Panel panelForCategory = null;
            foreach ( Control control in this.Controls )
            {
                if ( control is Panel )
                {
                    Panel panel = (Panel)control;
                    if ( panel.Name == _category )
                    {
                        panelForCategory = panel;
                        break;
                    }
                }
            }
            if ( panelForCategory == null )
            {
                //Create a new category panel
                Label label = new Label();
                // A CategorizedToolStrip takes focus on mouse activation; see that class.
                ToolStrip toolStrip = new CategorizedToolStrip();
                Panel panelToolStrip = new Panel();

                panelForCategory = new Panel();
                panelForCategory.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                panelForCategory.BorderStyle = BorderStyle.Fixed3D;
                panelForCategory.Controls.Add( panelToolStrip );
                panelForCategory.Controls.Add( label );
                panelForCategory.Location = new System.Drawing.Point( 0, 0 );
                // Add finds the category by Name, while settings and menus use the label text;
                // both hold the same string.
                panelForCategory.Name = _category;
                panelForCategory.Size = new System.Drawing.Size( 200, this.Height );
                panelForCategory.TabIndex = 1;
                // 
                // label
                // 
                label.Dock = System.Windows.Forms.DockStyle.Top;
                label.Location = new System.Drawing.Point( 0, 0 );
                // Other methods find the label by the name lblCategory and the holder by
                // toolStripHolder. They take the strip as the holder's Controls[0] or by the name
                // toolStripCategory, so renaming any of these breaks them.
                label.Name = "lblCategory";
                label.Size = new System.Drawing.Size( 196, 23 );
                label.TabIndex = 1;
                label.Text = _category;
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // A right-click on the category label also gets the menu, assigned to the label
                // itself.
                label.MouseDown += OnCreateContextMenu;
                // 
                // panelToolStrip
                // 
                panelToolStrip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                panelToolStrip.Controls.Add( toolStrip );
                // Puts the strip 28 px above the bottom edge. With Height 55 this gives Y 27, so
                // the 25 px strip sits just inside the bottom border.
                panelToolStrip.Location = new System.Drawing.Point( 0, this.Height - 28 );
                panelToolStrip.Name = "toolStripHolder";
                panelToolStrip.Size = new System.Drawing.Size( 190, 25 );
                // 
                // toolStrip
                // 
                toolStrip.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                toolStrip.BackColor = System.Drawing.Color.FromArgb( 194, 224, 255 );
                toolStrip.Dock = System.Windows.Forms.DockStyle.None;
                toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
                toolStrip.Location = new System.Drawing.Point( 0, 0 );
                toolStrip.Name = "toolStripCategory";
                toolStrip.Size = new System.Drawing.Size( 196, 25 );
                toolStrip.TabIndex = 0;
                toolStrip.Text = "toolStripCategory";
                // 
                // add it
                // 
                this.Controls.Add( panelForCategory );
            }
            // A 1 px bottom gap and the system Control colour set each item apart from the light
            // blue strip.
            _newItem.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 1 );
            _newItem.BackColor = System.Drawing.SystemColors.Control;
            ( (ToolStrip)panelForCategory.Controls["toolStripHolder"].Controls[0] ).Items.Add( _newItem );
            // Reapplies saved visibility and relays the toolbar, so an item the user hid earlier
            // is hidden again as soon as it is added.
            SizeToolbar();
        }
        #endregion

        #region "Helpers"
        /// <summary>
        /// Builds a quoted XPath string literal for the specified value.
        /// </summary>
        /// <param name="_value">The value to quote.</param>
        /// <returns>The XPath literal.</returns>
        private static string XPathLiteral( string _value )
        {
            // Null becomes the empty literal, so the name test then matches only empty names.
            if ( _value == null )
            {
                return "''";
            }
            // XPath literals have no escape character, so the quote style is picked around the
            // value. A value holding both kinds is split with concat; for example a'b"c becomes
            // concat('a', "'", 'b"c').
            if ( !_value.Contains( "'" ) )
            {
                return "'" + _value + "'";
            }
            if ( !_value.Contains( "\"" ) )
            {
                return "\"" + _value + "\"";
            }
            return "concat('" + _value.Replace( "'", "', \"'\", '" ) + "')";
        }

        /// <summary>
        /// Resizes the toolbar to accomodate the buttons and hide any blank areas
        /// </summary>
        private void SizeToolbar()
        {
            // Ensures the per-toolbar key exists before it is read. The key depends on this.Name,
            // so toolbars that share a Name share settings.
            UserManager.AddDefaultUserConfigurationValue( "CustomToolbar_" + this.Name, "" );
            // The stored value is the list of Category elements without a root. The &lt;/&gt;
            // escapes are undone and the text is wrapped in <xml> so LoadXml sees one root. A
            // malformed value makes LoadXml throw, and nothing here catches it.
            string visibilityFlags = "<xml>" + UserManager.GetUserConfigValue( "CustomToolbar_" + this.Name ).Replace( "&lt;", "<" ).Replace( "&gt;", ">" ) + "</xml>";
            XmlDocument theDocument = new XmlDocument();
            theDocument.LoadXml( visibilityFlags );

            // Left edges accumulate in Controls order, so visible categories line up left to right
            // in the order they were added.
            int panelPosition = 0;
            foreach ( Control control in this.Controls )
            {
                if ( control is Panel )
                {
                    XmlNode categoryNode;
                    XmlNode node;
                    bool categoryVisible = true;
                    //Refresh category visible
                    if ( ( categoryNode = theDocument.FirstChild.SelectSingleNode( "Category[@name = " + XPathLiteral( control.Controls["lblCategory"].Text ) + "]" ) ) != null )
                    {
                        if ( ( node = categoryNode.Attributes.GetNamedItem( "visible" ) ) != null )
                        {
                            categoryVisible = node.Value != "0";
                        }
                    }
                    int controlWidth = 0;
                    if ( categoryVisible )
                    {
                        //Refresh item visible
                        foreach ( ToolStripItem item in ( (ToolStrip)control.Controls["toolStripHolder"].Controls[0] ).Items )
                        {
                            if ( categoryNode != null )
                            {
                                XmlNode itemNode;
                                // Items are keyed by ToolTipText, not Name or Text, so items
                                // sharing a tooltip share one setting.
                                if ( ( itemNode = categoryNode.SelectSingleNode( "Item[@name = " + XPathLiteral( item.ToolTipText ) + "]" ) ) != null )
                                {
                                    if ( ( node = itemNode.Attributes.GetNamedItem( "visible" ) ) != null )
                                    {
                                        item.Visible = node.Value != "0";
                                        if ( node.Value == "0" )
                                        {
                                            continue;
                                        }
                                        controlWidth += item.Width;
                                        continue;
                                    }
                                }
                            }
                            // Items with no saved entry are always shown.
                            item.Visible = true;
                            controlWidth += item.Width;
                        }
                    }
                    // A width of zero means the category is hidden or has no visible items. Either
                    // way the panel is hidden and takes no space, even if it is flagged visible.
                    if ( controlWidth > 0 )
                    {
                        control.Controls["toolStripHolder"].Width = controlWidth;
                        // Example: three 23 px buttons make the holder 69 px and the panel 73 px.
                        // The extra 4 px allow for the 3D border.
                        controlWidth += 4;
                        using ( System.Drawing.Graphics graphics = CreateGraphics() )
                        {
                            // The appended " ." makes the measured label a little wider than its
                            // text, so the title is not clipped when the buttons are narrower than
                            // it.
                            System.Drawing.SizeF categoryLabelSize = graphics.MeasureString( control.Controls["lblCategory"].Text + " .", this.Font );
                            if ( controlWidth < categoryLabelSize.Width )
                            {
                                controlWidth = (int)categoryLabelSize.Width;
                            }
                        }
                        control.Width = controlWidth;
                        control.Left = panelPosition;
                        panelPosition += controlWidth;
                        control.Visible = true;
                    }
                    else
                    {
                        control.Visible = false;
                    }
                }
            }
            // The options button always sits just right of the last visible category.
            this.buttonShowRightClickOptions.Left = panelPosition;
        }

        /// <summary>
        /// Called when the create context menu event is received. It creates the context menu on
        /// demand for the panel displaying the category and the tool strip.
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventArgs">The _event args.</param>
        private void OnCreateContextMenu( object _sender, MouseEventArgs _eventArgs )
        {
            try
            {
                // ShowRightClickMenu also calls this with a synthetic right-click. The menu is
                // rebuilt on every call from the saved settings and given to the control that was
                // clicked.
                if ( _eventArgs.Button == MouseButtons.Right && typeof( Control ).IsInstanceOfType( _sender ) )
                {
                    UserManager.AddDefaultUserConfigurationValue( "CustomToolbar_" + this.Name, "" );
                    string visibilityFlags = "<xml>" + UserManager.GetUserConfigValue( "CustomToolbar_" + this.Name ).Replace( "&lt;", "<" ).Replace( "&gt;", ">" ) + "</xml>";
                    XmlDocument theDocument = new XmlDocument();
                    theDocument.LoadXml( visibilityFlags );

                    //Create the context menu and add the panels on demand
                    ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                    foreach ( Control control in this.Controls )
                    {
                        if ( control is Panel )
                        {
                            Panel panel = (Panel)control;
                            bool visible = true;
                            XmlNode categoryNode;
                            XmlNode node;
                            // The check mark comes from the settings, not from panel.Visible. A
                            // category hidden only because it has no visible items still shows as
                            // checked.
                            if ( ( categoryNode = theDocument.FirstChild.SelectSingleNode( "Category[@name = " + XPathLiteral( panel.Controls["lblCategory"].Text ) + "]" ) ) != null )
                            {
                                if ( ( node = categoryNode.Attributes.GetNamedItem( "visible" ) ) != null )
                                {
                                    visible = node.Value != "0";
                                }
                            }
                            //Create a top-level menu item containing category name and add tool strip items below it
                            ToolStripMenuItem tsmiCategory = (ToolStripMenuItem)contextMenuStrip.Items.Add( panel.Controls["lblCategory"].Text, null, OnShowHideCategory );
                            tsmiCategory.Checked = visible;
                            // The handler takes the panel from Tag; the menu text is not used to
                            // find it.
                            tsmiCategory.Tag = panel;
                            foreach ( ToolStripItem item in ( (ToolStrip)panel.Controls["toolStripHolder"].Controls["toolStripCategory"] ).Items )
                            {
                                // Separators are not offered in the menu. SizeToolbar still counts
                                // their width and checks them against the settings.
                                if ( !( item is CategorizedToolbarSeparator ) )
                                {
                                    // Reset for each item, because the variable still holds the
                                    // category's state.
                                    visible = true;
                                    if ( categoryNode != null )
                                    {
                                        XmlNode itemNode;
                                        if ( ( itemNode = categoryNode.SelectSingleNode( "Item[@name = " + XPathLiteral( item.ToolTipText ) + "]" ) ) != null )
                                        {
                                            if ( ( node = itemNode.Attributes.GetNamedItem( "visible" ) ) != null )
                                            {
                                                visible = node.Value != "0";
                                            }
                                        }
                                    }
                                    // The menu label is the tooltip, or else the text, cut at the
                                    // first '('. For example "Export (Ctrl+E)" becomes "Export ".
                                    string name = item.ToolTipText;
                                    if( string.IsNullOrEmpty( name ) )
                                    {
                                      name = item.Text;
                                    }
                                    int idx;
                                    if( 0 <= ( idx = name.IndexOf( '(' ) ) )
                                    {
                                      name = name.Substring( 0, idx );
                                    }
                                    ToolStripMenuItem tsmiTool = (ToolStripMenuItem)tsmiCategory.DropDownItems.Add( name, item.Image, OnShowHideItem );
                                    tsmiTool.Checked = visible;
                                    // Tag holds the item itself, so the setting is saved under its
                                    // full ToolTipText and not under the shortened label.
                                    tsmiTool.Tag = item;
                                }
                            }
                        }
                    }
                    // With no categories no menu is assigned, and any menu given earlier stays on
                    // the control.
                    if ( contextMenuStrip.Items.Count > 0 )
                    {
                        //Add a cancel option
                        contextMenuStrip.Items.Add( new ToolStripSeparator() );
                        // The Cancel entry has no click handler; choosing it only closes the menu.
                        contextMenuStrip.Items.Add( Localization.LocalizeString( MsgIds.Cancel ) );
                        ( (Control)_sender ).ContextMenuStrip = contextMenuStrip;
                    }
                }
            }
            catch ( Exception exc )
            {
                // Errors, including malformed settings XML, are logged and not rethrown.
                Tracer.Exception( exc );
            }
        }
      
        
        /// <summary>
        /// Updates the flags in the user hive.
        /// </summary>
        /// <param name="_category">The _category.</param>
        /// <param name="_item">The item name.</param>
        /// <param name="_visible">if set to <c>true</c> [_visible].</param>
        private void UpdateFlags( string _category, string _item, bool _visible )
        {
            //Get visibility flags from the user environment
            UserManager.AddDefaultUserConfigurationValue( "CustomToolbar_" + this.Name, "" );
            string visibilityFlags = "<xml>" + UserManager.GetUserConfigValue( "CustomToolbar_" + this.Name ).Replace( "&lt;", "<" ).Replace( "&gt;", ">" ) + "</xml>";
            XmlDocument theDocument = new XmlDocument();
            theDocument.LoadXml( visibilityFlags );

            XmlNode node;
            //Find category
            XmlNode categoryNode = theDocument.FirstChild.SelectSingleNode( "Category[@name = " + XPathLiteral( _category ) + "]" );
            // Only hidden state is stored, and a missing node means visible. A category node is
            // therefore created only to hide something. When an item is being hidden, the new node
            // gets no visible attribute, so the category itself stays shown.
            if ( categoryNode == null && !_visible )
            {
                //Create category node if it does not exist if we want it to be hidden (best default state)
                categoryNode = theDocument.FirstChild.AppendChild( theDocument.CreateNode( XmlNodeType.Element, "Category", "" ) );
                categoryNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "name" ) ).Value = _category;
                if( string.IsNullOrEmpty( _item) )
                {
                    categoryNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "visible" ) ).Value = "0";
                }
            }
            else if ( categoryNode != null && string.IsNullOrEmpty( _item ) )
            {
                //Update category visible flag if we aren't changing an item
                if ( ( node = categoryNode.Attributes.GetNamedItem( "visible" ) ) == null )
                {
                    if ( !_visible )
                    {
                        node = categoryNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "visible" ) );
                        node.Value = "0";
                    }
                }
                else
                {
                    // An existing attribute is set to "1" rather than removed. It disappears only
                    // with the whole node below.
                    node.Value = _visible ? "1" : "0";
                }
                if ( _visible )
                {
                    //If the category's visible flag is set, remove the node if it has no children
                    if ( !categoryNode.HasChildNodes )
                    {
                        // A shown category node with no Item children carries nothing, so it is
                        // dropped to keep the stored value minimal.
                        categoryNode.ParentNode.RemoveChild( categoryNode );
                    }
                }
            }
            //Update item setting
            if ( categoryNode != null && !string.IsNullOrEmpty( _item ) )
            {
                //Find item
                XmlNode itemNode = categoryNode.SelectSingleNode( "Item[@name = " + XPathLiteral( _item ) + "]" );
                // Showing an item that has no node needs nothing stored.
                if ( itemNode == null && !_visible )
                {
                    //Create item node if it does not exist and we want it to be hidden
                    itemNode = categoryNode.AppendChild( theDocument.CreateNode( XmlNodeType.Element, "Item", "" ) );
                    itemNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "name" ) ).Value = _item;
                    itemNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "visible" ) ).Value = "0";
                }
                else if ( itemNode != null )
                {
                    //Update item visible flag if we aren't changing a category
                    if ( !_visible )
                    {
                        if ( ( node = itemNode.Attributes.GetNamedItem( "visible" ) ) == null )
                        {
                            node = itemNode.Attributes.SetNamedItem( theDocument.CreateAttribute( "visible" ) );
                        }
                        node.Value = "0";
                    }
                    else
                    {
                        //Remove item node since we want it to be visible
                        categoryNode.RemoveChild( itemNode );
                        //If node no longer has children, check to see if it should be removed
                        if ( !categoryNode.HasChildNodes )
                        {
                            node = categoryNode.Attributes.GetNamedItem( "visible" );
                            // An empty category node is kept only while it hides the category.
                            if ( node == null || node.Value != "0" )
                            {
                                //Category is visible so remove empty category node if it
                                //has no items registered for it
                                categoryNode.ParentNode.RemoveChild( categoryNode );
                            }
                        }
                    }
                }
            }
            // Saves the children of the <xml> wrapper only, matching the wrapper added when the
            // value is loaded.
            visibilityFlags = theDocument.FirstChild.InnerXml;
            //Store visibility flags in user environment
            UserManager.SetUserConfigValue( "CustomToolbar_" + this.Name, visibilityFlags );
        }

        /// <summary>
        /// Shows or hides a category
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventargs">The _eventargs.</param>
        private void OnShowHideCategory( object _sender, EventArgs _eventargs )
        {
            try
            {
                if ( typeof( ToolStripMenuItem ).IsInstanceOfType( _sender ) )
                {
                    ToolStripMenuItem tsmiCategory = (ToolStripMenuItem)_sender;
                    Control control = (Control)tsmiCategory.Tag;
                    if ( control != null )
                    {
                        // Check is flipped first, so from here it holds the new state.
                        tsmiCategory.Checked = !tsmiCategory.Checked;
                        control.Visible = tsmiCategory.Checked;
                        UpdateFlags( control.Controls["lblCategory"].Text, "", tsmiCategory.Checked );
                        // Relayout may hide the panel again if it has no visible items.
                        SizeToolbar();
                    }
                }
            }
            catch ( Exception exc )
            {
                Tracer.Exception( exc );
            }
        }

        /// <summary>
        /// Shows or hides a tool strip item
        /// </summary>
        /// <param name="_sender">The _sender.</param>
        /// <param name="_eventargs">The _eventargs.</param>
        private void OnShowHideItem( object _sender, EventArgs _eventargs )
        {
            try
            {
                if ( typeof( ToolStripMenuItem ).IsInstanceOfType( _sender ) )
                {
                    ToolStripMenuItem tsmiMenuItem = (ToolStripMenuItem)_sender;
                    ToolStripItem tsiControl = (ToolStripItem)tsmiMenuItem.Tag;
                    if ( tsiControl != null )
                    {
                        tsmiMenuItem.Checked = !tsmiMenuItem.Checked;
                        if ( tsmiMenuItem.Checked )
                        {
                            // Owner.Parent.Parent is the category panel: the strip, then the
                            // holder, then the panel. Showing an item also shows its panel.
                            tsiControl.Owner.Parent.Parent.Visible = true;
                        }
                        tsiControl.Visible = tsmiMenuItem.Checked;
                        UpdateFlags( tsiControl.Owner.Parent.Parent.Controls["lblCategory"].Text, tsiControl.ToolTipText, tsmiMenuItem.Checked );
                        SizeToolbar();
                    }
                }
            }
            catch ( Exception exc )
            {
                Tracer.Exception( exc );
            }
        }

        /// <summary>
        /// An internal, private class to handle the new special control class.
        /// </summary>
        private class CategorizedToolStrip : ToolStrip
        {
            private const int WM_MOUSEACTIVATE = 0x0021;

            /// <summary>
            /// Processes Windows messages.
            /// </summary>
            /// <param name="m">The Windows <see cref="Message"/> to process.</param>
            protected override void WndProc( ref Message m )
            {
                // Focuses the strip before the base handler runs, so that the click which
                // activates the window also reaches the item.
                if ( m.Msg == WM_MOUSEACTIVATE )
                {
                    if ( CanFocus && !Focused )
                    {
                        Focus();
                    }
                }
                base.WndProc( ref m );
            }
        }
        #endregion

        #region "Item management"
        /// <summary>
        /// Removes the specified tool strip item from the toolbar
        /// </summary>
        /// <param name="_tsi">The tool strip item to remove.</param>
        public void Remove( ToolStripItem _tsi )
        {
            Panel panelForCategory = null;
            foreach ( Control control in this.Controls )
            {
                if ( control is Panel )
                {
                    Panel panel = (Panel)control;
                    // Items are matched by reference; the first panel that holds the item is used.
                    if ( ( (ToolStrip)panel.Controls["toolStripHolder"].Controls[0] ).Items.Contains( _tsi ) )
                    {
                        panelForCategory = panel;
                        break;
                    }
                }
            }
            if ( panelForCategory != null )
            {
                ( (ToolStrip)panelForCategory.Controls["toolStripHolder"].Controls[0] ).Items.Remove( _tsi );
                // A category with no items left is removed and disposed; a later Add recreates it.
                if ( ( (ToolStrip)panelForCategory.Controls["toolStripHolder"].Controls[0] ).Items.Count == 0 )
                {
                    this.Controls.Remove( panelForCategory );
                    panelForCategory.Dispose();
                }
                SizeToolbar();
            }
        }

        /// <summary>
        /// Returns the tool strip items of the category or with the name given by the filter.
        /// </summary>
        /// <param name="nameFilter">The name filter.</param>
        /// <returns>List{ToolStripItem}.</returns>
        public List<ToolStripItem> ToolStripItems( string nameFilter )
        {
            List<ToolStripItem> allItems = new List<ToolStripItem>();
            foreach ( Control control in this.Controls )
            {
                if ( control is Panel )
                {
                    Panel panel = (Panel)control;

                    // A null or empty filter returns every item. Otherwise all items of the
                    // category whose label equals the filter are returned, plus items in any
                    // category whose Name equals it. For example, "Edit" returns the Edit category
                    // and any item named "Edit".
                    if ( string.IsNullOrEmpty( nameFilter ) || ( panel.Controls["lblCategory"] as Label ).Text == nameFilter )
                    {
                        // everything from this category
                        foreach ( ToolStripItem item in ( (ToolStrip)panel.Controls["toolStripHolder"].Controls[0] ).Items )
                        {
                            allItems.Add( item );
                        }
                    }

                    // any particularly named toolbar items
                    foreach ( ToolStripItem item in ( (ToolStrip)panel.Controls["toolStripHolder"].Controls[0] ).Items )
                    {
                        if ( item.Name == nameFilter && !allItems.Contains( item ) )
                        {
                            allItems.Add( item );
                        }
                    }
                }
            }
            return allItems;
        }

        /// <summary>
        /// Returns the location of an item in the toolbar.
        /// </summary>
        /// <param name="_tsi">The tsi.</param>
        /// <returns>The location of the tool strip item in the toolbar</returns>
        public System.Drawing.Point ItemLocation( ToolStripItem _tsi )
        {
            // Bounds are relative to the strip, which sits at 0,0 in its holder. Adding the
            // holder, panel and toolbar offsets gives a point in the toolbar's parent. If the item
            // is not found, the strip-relative bounds are returned unchanged.
            System.Drawing.Point point = _tsi.Bounds.Location;
            foreach ( Control control in this.Controls )
            {
                if ( control is Panel )
                {
                    Panel panel = (Panel)control;
                    if ( ( (ToolStrip)panel.Controls["toolStripHolder"].Controls[0] ).Items.Contains( _tsi ) )
                    {
                        point.X += panel.Controls["toolStripHolder"].Left + panel.Left + this.Left;
                        point.Y += panel.Controls["toolStripHolder"].Top + panel.Top + this.Top;
                        break;
                    }
                }
            }
            return point;
        }
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Category panels are removed but not disposed; the options button is put back.
            this.Controls.Clear();
            this.Controls.Add( this.buttonShowRightClickOptions );
        }
        /// <summary>
        /// Shows the right click menu.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The click event args.</param>
        public void ShowRightClickMenu( object sender, EventArgs e )
        {
          System.Drawing.Point floc = Cursor.Position;
          // sender must be a Control. The menu is built at the cursor and stays assigned to the
          // sender afterwards.
          OnCreateContextMenu((Control)sender, new MouseEventArgs( MouseButtons.Right, 1, floc.X, floc.Y, 0 ) );
          if( null != ((Control)sender).ContextMenuStrip )
          {
            ((Control)sender).ContextMenuStrip.Show(floc.X, floc.Y);
          }
        }
        /// <summary>
        /// Enumerator for message ids for the control.
        /// </summary>
        private enum MsgIds
        {
            /// <summary>
            /// The cancel id.
            /// </summary>
            Cancel
        }
        #endregion

        /// <summary>
        /// Class representing a separator for CategorizedToolbars.
        /// </summary>
        public class CategorizedToolbarSeparator : ToolStripButton
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CategorizedToolbarSeparator" /> class.
            /// </summary>
            public CategorizedToolbarSeparator()
            {
                this.AutoSize = false;
                this.Enabled = false;
                // A fixed 6x24 disabled button that only shows an image. It takes part in width
                // and settings like any other item.
                this.Image = Properties.Resources.CatToolbarSep;
                this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
                this.ImageScaling = ToolStripItemImageScaling.None;
                this.Size = new System.Drawing.Size( 6, 24 );
            }
        }
    }
}
