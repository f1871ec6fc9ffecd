using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    // Summary:
    //     Represents a method overview control.
    public class MethodOverview : UserControl
    {
        // Represents the method that handles the creation of a method overview item
        public delegate ContextMenuStrip CreateContextMenuHandler(Item methodItem);

        /// <summary>
        /// Called on each right-button press with the item pressed. The returned menu is assigned
        /// to that item's panel, and a null return keeps the panel's current menu.
        /// </summary>
        public CreateContextMenuHandler CreateContextMenu;

        // Private variables

        // Base item of the overview.
        private Item m_base;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTips;

        /// <summary>
        /// Raised with the clicked Item as sender, not its panel, because clicks bubble up through
        /// the item tree.
        /// </summary>
        public event EventHandler ItemClick;

        // Initializes a new instance of the MethodOverview class.
        public MethodOverview()
        {
            // Create the base item.
            m_base = new Item();

            // Wire up item events.
            m_base.ItemAdded += OnItemAdded;
            // The root has no panel of its own. Every item re-raises its children's events, so
            // these handlers see changes and clicks anywhere in the tree.
            m_base.ItemRemoved += OnItemRemoved;
            m_base.MouseDown += OnMouseDown;
            m_base.Click += OnItemClick;

            InitializeComponent();

            Resize += OnResize;
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Item passes the originating Item on as sender, so the menu is built for the item
            // actually pressed, whatever its depth.
            if (e.Button == MouseButtons.Right &&
                sender is Item &&
                CreateContextMenu != null)
            {
                ContextMenuStrip contextMenu = CreateContextMenu((Item)sender);
                if (contextMenu != null)
                {
                    ((Item)sender).panel.ContextMenuStrip = contextMenu;
                }
            }
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            // Raise item event.
            if (ItemClick != null)
            {
                ItemClick(sender, e);
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            ArrangeControls();
        }

        // Summary:
        //     Clears the method overview.
        public void Clear()
        {
            // Each top-level item goes through RemoveItem, so its events are unwired from the
            // root and OnItemRemoved detaches and disposes the panels of its whole subtree.
            foreach (Item child in m_base.Children.ToArray())
            {
                m_base.RemoveItem(child);
            }
            Controls.Clear();

            ArrangeControls();
        }

        // Summary:
        //     Adds an item to the method overview control.
        // Parameters:
        //   item:
        //     The item to add.
        public void AddItem(Item child)
        {
            m_base.AddItem(child);
        }

        // Summary:
        //     Removes an item from the method overview.
        // Parameters:
        //   item:
        //     The item to remove.
        public void RemoveItem(Item child)
        {
            m_base.RemoveItem(child);
        }

        // Summary:
        //     Gets an array containing the direct child items of the method overview control.
        // Returns:
        //     An array containing the direct child items.
        public Item[] Items
        {
            // A copy: changing the array does not change the tree. The same holds for AllItems.
            get { return m_base.Children.ToArray(); }
        }

        // Summary:
        //     Gets an array containing all items of the method overview control.
        // Returns:
        //     An array containing all items.
        public Item[] AllItems
        {
            get { return m_base.AllItems.ToArray(); }
        }

        // Handles the ItemAdded event for the m_base item.
        // Parameters:
        //   sender:
        //     The object that raised the event.
        //   e:
        //     The EventHandlerArgs for the event.
        private void OnItemAdded(object sender, EventArgs e)
        {
            // Check for new controls.
            foreach (Control ctrl in m_base.Controls)
            {
                // The add may have happened anywhere below the root, and an added item may bring a
                // whole subtree, so every panel not yet on the control is picked up here.
                if (!Controls.Contains(ctrl))
                {
                    Controls.Add(ctrl);

                    // Add a tooltip to the control.
                    toolTips.SetToolTip(ctrl, ctrl.Text);
                }
            }

            ArrangeControls();
        }

        // Handles the ItemRemoved event for the m_base item.
        // Parameters:
        //   sender:
        //     The object that raised the event.
        //   e:
        //     The EventHandlerArgs for the event.
        private void OnItemRemoved(object sender, EventArgs e)
        {
            // Any control on the overview that is no longer in the tree is removed and disposed.
            // This covers the whole subtree of a removed item, since Controls is recursive.
            List<Control> original = m_base.Controls;
            List<Control> removed = new List<Control>();

            foreach (Control ctrl in Controls)
            {
                if (!original.Contains(ctrl))
                {
                    // Queue control for removal.
                    removed.Add(ctrl);
                }
            }

            // Collected first because Controls cannot be changed while it is being enumerated.
            foreach (Control ctrl in removed)
            {
                // Remove control from the overview.
                Controls.Remove(ctrl);
                // delete control
                ctrl.Dispose();
            }

            ArrangeControls();
        }

        // Arranges the child controls.
        private void ArrangeControls()
        {
            // Get the dictionary containing the child items
            // mapped to their respective hierarchy level.
            Dictionary<int, List<Control>> lvls = m_base.CalcLevels(0);

            // Calculate the horizontal distance between each level.
            int spacingX = (Width - 32 * lvls.Count) / (lvls.Count + 1);
            // Levels are columns, left to right. With Width 303 and 3 levels: (303 - 96) / 4 = 51,
            // so the columns start at x = 51, 134 and 217. An empty tree gives no levels and
            // nothing to place.
            if (spacingX < 5) spacingX = 5;

            // Position the items.

            int maxLevel = 0;
            int biggestLevel = 0;
            int biggestCount = 0;

            foreach (int iLevel in lvls.Keys)
            {
                // Update the maximum level.
                if (iLevel > maxLevel) maxLevel = iLevel;

                // Update the widest level.
                if (lvls[iLevel].Count >= biggestCount)
                {
                    // The >= sends ties to the level seen later. Alignment below starts from this
                    // level.
                    biggestLevel = iLevel;
                    biggestCount = lvls[iLevel].Count;
                }

                // Items of a level are spread evenly down the height. With Height 229 and 2 items:
                // (229 - 64) / 3 = 55, so y = 55 and 142.
                float fSpacingY = (Height - 32 * lvls[iLevel].Count) / (lvls[iLevel].Count + 1);
                int iSpacingY = Convert.ToInt32(Math.Round(fSpacingY));

                // Spacing must not below 5.
                if (iSpacingY < 5) iSpacingY = 5;

                // Position the item.
                for (int iPos = 0; iPos < lvls[iLevel].Count; iPos++)
                {
                    lvls[iLevel][iPos].Location = new Point(
                        (spacingX + 32) * iLevel + spacingX,
                        (iSpacingY + 32) * iPos + iSpacingY);
                }
            }

            // Align child items with their parent.

            for (int iLevel = biggestLevel; iLevel >= 0; iLevel--)
            {
                // Working from the widest level back toward the root, each parent is centred on
                // the vertical span of its children. Levels deeper than the widest one keep their
                // even spacing.
                if (lvls.ContainsKey(iLevel))
                {
                    for (int iPos = 0; iPos < lvls[iLevel].Count; iPos++)
                    {
                        if (lvls[iLevel][iPos].Tag is Item)
                        {
                            Item child = (Item)lvls[iLevel][iPos].Tag;
                            // Top-level items have the root as parent, whose panel is null, so
                            // level 0 never gets past here and lvls[iLevel - 1] is never looked up
                            // with -1.
                            if (child.parent != null &&
                                child.parent.panel != null)
                            {
                                // Set Top Position to Top of this item.
                                int top = child.panel.Top;
                                int bottom = child.panel.Bottom;

                                // Get Top Position of all items that have the
                                // Same parent.
                                foreach (Item binding in child.parent.Children)
                                {
                                    if (binding.panel.Top < top)
                                    {
                                        top = binding.panel.Top;
                                    }
                                    if (binding.panel.Bottom > bottom)
                                    {
                                        bottom = binding.panel.Bottom;
                                    }
                                }

                                // Calculate Parent Position
                                top = (top + bottom) / 2 - child.parent.panel.Height / 2;

                                // Example: children spanning 55..87 and 142..174 put a 32 px
                                // parent at (55 + 174) / 2 - 16 = 98. This repeats for every
                                // sibling; after the first, the parent already sits there, so
                                // iMoveBy is 0.
                                int iMoveBy = top - child.parent.panel.Top;

                                // Move all items on the right of Parent Item
                                // down by moveBy px.
                                foreach (Control ctrl in lvls[iLevel - 1])
                                {
                                    // Items of the parent's level that lie below it shift by the
                                    // same amount, keeping their gaps.
                                    if (ctrl.Top > child.parent.panel.Top)
                                    {
                                        ctrl.Location = new Point(ctrl.Left, ctrl.Top + iMoveBy);
                                    }
                                }

                                // Set Parent's Destination
                                child.parent.panel.Location = new Point(
                                    child.parent.panel.Left,
                                    top);
                            }
                        }
                    }
                }
            }

            // Connection lines are drawn in OnPaint from the panels' current positions, so they
            // must be repainted after any move.
            Invalidate();
        }

        // Returns the minimum overview size.
        // Returns:
        //     The minimum size.
        public SizeF MinSize()
        {
            SizeF size = new SizeF(0.0f, 0.0f);

            Dictionary<int, List<Control>> lvls = m_base.CalcLevels(0);

            // Uses the 5 px minimum spacing of ArrangeControls. Example: 2 levels with at most 3
            // items give width 5*3 + 64 = 79 and height 5*4 + 96 = 116. An empty tree gives 5 x 0.
            size.Width = 5 * (lvls.Count + 1) + 32 * lvls.Count;
            foreach (int level in lvls.Keys)
            {
                int iHeight = 5 * (lvls[level].Count + 1) + 32 * lvls[level].Count;
                if (iHeight > size.Height)
                {
                    size.Height = iHeight;
                }
            }

            return size;
        }

        // Renders the method overview onto a provided graphics object.
        // Parameters:
        //     g            The graphics object to render the method overview onto.
        //     bDrawItems   A value determining whether to draw the items.
        public void RenderOverview(Graphics g, bool bDrawItems)
        {
            // Get the dictionary providing connections for each item.
            Dictionary<Point, List<Point>> connections = m_base.Connections;

            // Draw connections.
            foreach (Point p in connections.Keys)
            {
                if (connections[p].Count > 0)
                {
                    // Each parent line runs right to a vertical branch halfway to its leftmost
                    // child, then bends to each child. Example: parent centre x 67 and children at
                    // x 150 put the branch at x 108. The Count check makes sure int.MaxValue is
                    // always replaced.
                    Point branch = new Point(int.MaxValue, p.Y);
                    foreach (Point q in connections[p])
                    {
                        if (q.X < branch.X)
                        {
                            branch.X = q.X;
                        }
                    }
                    branch.X = (branch.X + p.X) / 2;
                    g.DrawLine(Pens.Black, p, branch);

                    foreach (Point q in connections[p])
                    {
                        g.DrawLine(Pens.Black, branch, new Point(branch.X, q.Y));
                        g.DrawLine(Pens.Black, new Point(branch.X, q.Y), q);
                    }
                }
            }

            // Draw control.
            if (bDrawItems)
            {
                foreach (Item child in AllItems)
                {
                    g.FillRectangle(Brushes.White, child.panel.Bounds);
                    // Empty images are skipped. The image is stretched to the bounds to match
                    // ImageLayout.Stretch on the panel.
                    if (child.panel.BackgroundImage != null &&
                        child.panel.BackgroundImage.Width > 0 &&
                        child.panel.BackgroundImage.Height > 0)
                    {
                        g.DrawImage(child.panel.BackgroundImage, child.panel.Bounds);
                    }
                    g.DrawRectangle(Pens.Black, child.panel.Bounds);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // On screen the panels paint themselves, so only the lines are drawn here. Passing
            // true draws boxes and images in place of the panels, for a Graphics other than the
            // control's.
            RenderOverview(e.Graphics, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // MethodOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MethodOverview";
            this.Size = new System.Drawing.Size(303, 229);
            this.ResumeLayout(false);
        }

        // Summary:
        //     Represents a MethodOverview item.
        public class Item
        {
            internal string Text;

            // Creates a new item.
            internal Item()
            {
                // Only the root is built this way. It has no panel, which keeps it out of Controls
                // and out of the connection lines.
                Children = new List<Item>();
            }

            // Summary:
            //     Initializes a new instance of the Item class.
            // Parameters:
            //   text:
            //     The text of the item.
            //   image:
            //     The image of the item.
            public Item(string text, Bitmap image, object objTag)
            {
                panel = new System.Windows.Forms.Panel();
                panel.BorderStyle = BorderStyle.FixedSingle;
                // 32 x 32 is the item size that all layout and MinSize arithmetic assumes.
                panel.Size = new Size(32, 32);
                if (image != null)
                {
                    // MakeTransparent changes the caller's bitmap itself, so magenta pixels turn
                    // transparent wherever that bitmap is used.
                    image.MakeTransparent(Color.Magenta);
                }
                panel.BackgroundImage = image;
                panel.BackgroundImageLayout = ImageLayout.Stretch;
                panel.Text = text;
                panel.MouseDown += OnMouseDown;
                panel.Click += OnClick;
                // Lets layout code go from a panel back to its item.
                panel.Tag = this;

                Text = text;
                Tag = objTag;

                Children = new List<Item>();
            }


            internal event EventHandler ItemAdded;
            internal event EventHandler ItemRemoved;
            internal event MouseEventHandler MouseDown;
            internal event EventHandler Click;

            internal System.Windows.Forms.Panel panel;

            // Summary:
            //     A collection that contains the direct child items of this item.
            public List<Item> Children;

            // Summary:
            //     The parent of this item.
            public Item parent;

            // Summary:
            //     An object containing additional data.
            public object Tag;

            private void OnClick(object sender, EventArgs e)
            {
                if (Click != null)
                {
                    // An Item sender means the click bubbled up from a descendant and is passed on
                    // unchanged. Otherwise it came from this item's panel, and this item is
                    // reported. OnMouseDown works the same way.
                    Click(GetType().IsInstanceOfType(sender) ? sender : this, e);
                }
            }

            private void OnMouseDown(object sender, MouseEventArgs e)
            {
                if (MouseDown != null)
                {
                    MouseDown(GetType().IsInstanceOfType(sender) ? sender : this, e);
                }
            }

            // Summary:
            //     Adds an item to this item's children.
            public void AddItem(Item item)
            {
                Children.Add(item);
                item.parent = this;
                // Subscribing to the child makes its events, and those of its descendants, bubble
                // up through this item.
                item.ItemAdded += OnItemAdded;
                item.ItemRemoved += OnItemRemoved;
                item.MouseDown += OnMouseDown;
                item.Click += OnClick;

                // Raise ItemAdded event.
                if (ItemAdded != null)
                {
                    // Raised upward so the overview at the root can sync its controls.
                    ItemAdded(this, null);
                }
            }

            // Summary:
            //     Removes an item from this item's children.
            public void RemoveItem(Item item)
            {
                // Items that are not direct children are ignored. The removed item keeps its own
                // children and their wiring.
                if (Children.Contains(item))
                {
                    item.parent = null;
                    item.ItemAdded -= OnItemAdded;
                    item.ItemRemoved -= OnItemRemoved;
                    item.MouseDown -= OnMouseDown;
                    item.Click -= OnClick;
                    Children.Remove(item);

                    // Raise ItemRemoved event.
                    if (ItemRemoved != null)
                    {
                        ItemRemoved(this, null);
                    }
                }
            }

            private void OnItemAdded(object sender, EventArgs e)
            {
                // Raise ItemAdded event.
                if (ItemAdded != null)
                {
                    ItemAdded(this, null);
                }
            }

            private void OnItemRemoved(object sender, EventArgs e)
            {
                // Raise ItemRemoved event.
                if (ItemRemoved != null)
                {
                    ItemRemoved(this, null);
                }
            }

            // Returns a list containing all child controls of this item.
            // Returns:
            //     List<Control> containing all Controls.
            internal List<Control> Controls
            {
                get
                {
                    // Add its controls.
                    List<Control> controls = new List<Control>();
                    // Depth-first: each child's panel followed by its descendants' panels. The
                    // item's own panel is not included.
                    foreach (Item child in Children)
                    {
                        controls.Add(child.panel);
                        // Add controls of its children.
                        controls.AddRange(child.Controls);
                    }

                    return controls;
                }
            }

            // Calculates the hierarchy levels used by this item.
            internal Dictionary<int, List<Control>> CalcLevels(int iLevel)
            {
                // Create the levels dictionary.
                Dictionary<int, List<Control>> lvls = new Dictionary<int, List<Control>>();
                // Keys are depths: direct children at iLevel, their children at iLevel + 1, and so
                // on. Each level lists its items in tree order, which sets their top-to-bottom
                // order. No children gives an empty dictionary.
                foreach (Item child in Children)
                {
                    // Get the child levels.
                    Dictionary<int, List<Control>> childLevels = child.CalcLevels(iLevel + 1);
                    // Add the child levels to the current levels list.
                    foreach (int childLevel in childLevels.Keys)
                    {
                        if (!lvls.ContainsKey(childLevel))
                        {
                            lvls.Add(childLevel, childLevels[childLevel]);
                        }
                        else
                        {
                            lvls[childLevel].AddRange(childLevels[childLevel]);
                        }
                    }

                    // Adds the current item level to the levels dict.
                    if (!lvls.ContainsKey(iLevel)) { lvls.Add(iLevel, new List<Control>()); }
                    lvls[iLevel].Add(child.panel);
                }

                return lvls;
            }

            // Returns a list containing the connections between
            // the controls of this child.
            internal Dictionary<Point, List<Point>> Connections
            {
                get
                {
                    // Get the connections.
                    Dictionary<Point, List<Point>> connections =
                        new Dictionary<Point, List<Point>>();
                    // Keys are parent centres, values the centres of their children. Two parents
                    // with the same centre share one entry. The root has no panel, so top-level
                    // items get no line to it.
                    foreach (Item child in Children)
                    {
                        // Get the child connections.
                        Dictionary<Point, List<Point>> childConnections = child.Connections;
                        // Add the child connections to the connections dictionary.
                        foreach (Point p in childConnections.Keys)
                        {
                            if (!connections.ContainsKey(p))
                            {
                                connections.Add(p, childConnections[p]);
                            }
                            else
                            {
                                connections[p].AddRange(childConnections[p]);
                            }
                        }

                        // Add connection to child if it has a panel.
                        if (panel != null)
                        {
                            // Calc this's center position.
                            Point thisCenter = new Point(
                                panel.Left + panel.Width / 2,
                                panel.Top + panel.Height / 2);
                            // Add thisCenter if it's not in the dictionary.
                            if (!connections.ContainsKey(thisCenter))
                            {
                                connections.Add(
                                    thisCenter,
                                    new List<Point>());
                            }

                            // Calc child's center position.
                            Point childCenter = new Point(
                                child.panel.Left + child.panel.Width / 2,
                                child.panel.Top + child.panel.Height / 2);

                            connections[thisCenter].Add(childCenter);
                        }
                    }

                    return connections;
                }
            }

            // Summary:
            //     A collection containing all children of the item.
            public List<Item> AllItems
            {
                get
                {
                    // Direct children come first, then each child's descendants, so this is not
                    // depth-first order.
                    List<Item> items = new List<Item>(Children);
                    foreach (Item child in Children)
                    {
                        items.AddRange(child.AllItems);
                    }

                    return items;
                }
            }
        }
    }
}
