/*
 * Shows a root toolbar item with a tree of child items below it. Each added item sits in its own
 * small ToolStrip, placed on this control by a column-and-row layout, with connector lines drawn
 * in OnPaint. Nodes are found by item reference or by string key through depth-first recursion.
 * AddChild, RemoveItem and CopyBranch each end by rerunning PlaceChildrenInColumns and then
 * LocateChildren on the same column list, then let OnOpenCloseChanged pin the control's size.
 * Nodes without the Displayable flag get hidden strips and are reached through the overlay
 * lookups; property writes from other threads are marshalled with Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.TracerUtils;
using System.Linq;

namespace Norrato.TOFDS.UserInterface
{
  /// <summary>
  /// The expand/collapse state lives in iconButton. While it is checked, the control is sized to
  /// enclose every visible strip; otherwise only the header row is shown.
  /// </summary>
  public class ToolbarTree : UserControl
  {
    /// <summary>
    /// Shared by all instances and assigned to the icon button's pressed and released images in
    /// InitializeComponent.
    /// </summary>
    private static System.Drawing.Icon g_iconOpen = Norrato.TOFDS.UserInterface.Properties.Resources.OpenIcon;
    private static System.Drawing.Icon g_iconClose = Norrato.TOFDS.UserInterface.Properties.Resources.ClosedIcon;

    #region -- Members --
    /// <summary>
    /// Horizontal pixel step per layout column. LocateChildren sets x = toolStrip1.Left + 2 +
    /// toolStrip1.Width / 4 + 26 * column, so with Left 3 and Width 24, column 2 lands at 3 + 2 + 6
    /// + 52 = 63.
    /// </summary>
    private const int COL_WIDTH = 26;
    /// <summary>
    /// Added to the running top only after a Displayable node that has no Displayable descendants,
    /// so a parent and its first descendant chain share one row.
    /// </summary>
    private const int ROW_HEIGHT = 29;

    /// <summary>
    /// sClass and ancestor depth pick the layout column and sKey serves key lookups. tsiParent is
    /// null for the root and for detached nodes, and listChildren keeps insertion order, which is
    /// also layout and drawing order.
    /// </summary>
    private class TreeNode
    {
      public string sClass    = "";
      public string sKey      = "";
      public ToolStripItem tsiNode;
      public TreeNode tsiParent=null;
      public NodeFlags flags  = NodeFlags.None;
      public List<TreeNode> listChildren = new List<TreeNode>();
    }

    /// <summary>
    /// Root item first, then every descendant in pre-order. The list is empty when the root item is
    /// null.
    /// </summary>
    public List<ToolStripItem> AllItems
    {
      get
      {
        List<ToolStripItem> listItems = new List<ToolStripItem>();
        if (m_root.tsiNode != null)
        {
          listItems.Add(m_root.tsiNode);
          listItems.AddRange(ChildItems(m_root));
        }
        return listItems;
      }
    }

    public ToolStripItem RootItem
    {
      get
      {
        return m_root.tsiNode;
      }
    }

    /// <summary>
    /// Created once in the constructor. Its item lives in toolStrip1 rather than in a container
    /// made by AddChild.
    /// </summary>
    private TreeNode m_root;
    #endregion

    private delegate void RemoveControlsElementDelegate(Control ctrl, Control child);

    /// <summary>
    /// Allows the removal of a control from another control using invoke
    /// </summary>
    /// <param name="ctrl"></param>
    /// <param name="child"></param>
    private void RemoveControlsElement(Control ctrl, Control child)
    {
      // Off the owning thread the call re-enters through Invoke, but only while the handle exists
      // and the control is not disposed. Any exception is ignored, so the child may remain in
      // Controls.
      if (ctrl.InvokeRequired)
      {
        try
        {
          if (ctrl.IsHandleCreated && !ctrl.IsDisposed)
          {
            ctrl.Invoke(new RemoveControlsElementDelegate(RemoveControlsElement), ctrl, child);
          }
        }
        catch (Exception)
        {
          //nothing to do here
        }
      }
      else
      {
        ctrl.Controls.Remove(child);
      }
    }

    #region -- Remove Node --
    /// <summary>
    /// The node is first detached from its parent, then its descendants are removed depth-first,
    /// and finally its own container strip is removed and disposed.
    /// </summary>
    private void RemoveNode(TreeNode tn)
    {
      // Remove node from tree
      if (tn.tsiParent != null)
      {
        tn.tsiParent.listChildren.Remove(tn);
        tn.tsiParent = null;
      }

      // Each recursive call removes that child from tn.listChildren, so index 0 moves on until the
      // list is empty.
      while (tn.listChildren.Count > 0)
        RemoveNode(tn.listChildren[0]);

      // Remove node from nodelist
      ToolStrip tsiControl = tn.tsiNode.Owner;
      // Owner is read before tsiNode is cleared because the strip reference is still needed for
      // disposal below.
      RemoveControlsElement(this, tsiControl);
      tn.tsiNode = null;

      // If owned by a control, we must now delete that
      if (tsiControl != null)
        DisposeControl(tsiControl);
    }

    /// <summary>
    /// An item not in this tree is ignored. Otherwise the whole layout is rebuilt from scratch and
    /// the control is resized whether or not it is expanded.
    /// </summary>
    public void RemoveItem(ToolStripItem tsi)
    {
      TreeNode tn = FindNode(m_root, tsi);
      if (tn != null)
      {
        RemoveNode(tn);

        // Child rows start 6 pixels below the root strip.
        int iTop=toolStrip1.Top + toolStrip1.Height + 6;
        List<KeyValuePair<string,int>> columns = new List<KeyValuePair<string,int>>();
        // The root's column entry is keyed by its bare class with no depth suffix and value 0.
        // PlaceChildrenInColumns finds it at index 0 when the root's children are laid out.
        columns.Add(new KeyValuePair<string,int>(m_root.sClass,0));
        PlaceChildrenInColumns(m_root.sClass, m_root.listChildren, columns);
        LocateChildren(m_root.listChildren, columns, ref iTop);

        // Force repaint 
        OnOpenCloseChanged(null, null);        
      }
    }
    #endregion

    #region -- Remove branch and add branch to another tree --
    /// <summary>
    /// Returns all child tool strip items of the specified tool strip item
    /// </summary>
    /// <param name="tnParent"></param>
    /// <returns></returns>
    private List<ToolStripItem> ChildItems(TreeNode tnParent)
    {
      // Pre-order list of the subtree, not including tnParent itself.
      List<ToolStripItem> lToolStripItems = new List<ToolStripItem>();
      foreach (TreeNode tn in tnParent.listChildren)
      {
        lToolStripItems.Add(tn.tsiNode);
        lToolStripItems.AddRange(ChildItems(tn));
      }
      return lToolStripItems;
    }

    /// <summary>
    /// Returns all child tool strip items of the specified tool strip item
    /// </summary>
    /// <param name="_tsiParent"></param>
    /// <returns></returns>
    public List<ToolStripItem> ChildItems(ToolStripItem _tsiParent)
    {
      // Stays empty when the item is not in this tree.
      List<ToolStripItem> lToolStripItem = new List<ToolStripItem>();

      TreeNode tn = FindNode(m_root, _tsiParent);
      if (tn != null)
      {
        lToolStripItem = ChildItems(tn);
      }

      return lToolStripItem;
    }

    /// <summary>
    /// Moves a branch of this tree into another tree
    /// </summary>
    /// <param name="_tsiBranch"></param>
    /// <param name="_destTree"></param>
    /// <param name="_destParent"></param>
    public void CopyBranch(ToolStripItem _tsiBranch, ToolbarTree _destTree, ToolStripItem _destParent)
    {
      ToolStrip toolStripContainer;

      // The branch is moved, not duplicated. Nothing changes unless the branch is found here and
      // the destination parent is found in the destination tree.
      TreeNode tn = FindNode(m_root, _tsiBranch);
      if (tn != null)
      {
        TreeNode destTn = _destTree.FindNode(_destTree.m_root, _destParent);
        if (destTn != null)
        {
          // AllDescendants leaves out the branch root, so it is put first to move its strip too.
          List<ToolStripItem> toolStripItems = AllDescendants(tn.tsiNode);
          toolStripItems.Insert(0, tn.tsiNode);

          // Detached before the strips move so that the relayout below no longer sees the branch.
          tn.tsiParent.listChildren.Remove(tn);

          foreach (ToolStripItem toolStripItem in toolStripItems)
          {
            // Each item's Owner is its container strip, which moves from this control's Controls
            // into the destination's. Invoke runs synchronously, so the captured loop variable
            // still holds the current strip.
            toolStripContainer = toolStripItem.Owner;
            if (InvokeRequired)
            {
              Invoke(new System.Action(() =>
                {
                  Controls.Remove(toolStripContainer);
                  _destTree.Controls.Add(toolStripContainer);
                }));
            }
            else
            {
              Controls.Remove(toolStripContainer);
              _destTree.Controls.Add(toolStripContainer);
            }
          }

          destTn.listChildren.Add(tn);
          // The parent link is updated so column depth, DisplayableParent and DrawBranches follow
          // the new tree.
          tn.tsiParent = destTn;

          // Both trees are laid out again, each with its own fresh column list, and each is
          // resized only if expanded.
          int iTop = toolStrip1.Top + toolStrip1.Height + 6;
          List<KeyValuePair<string, int>> columns = new List<KeyValuePair<string, int>>();
          columns.Add(new KeyValuePair<string, int>(m_root.sClass, 0));
          PlaceChildrenInColumns(m_root.sClass, m_root.listChildren, columns);
          LocateChildren(m_root.listChildren, columns, ref iTop);

          // Force repaint 
          if (iconButton.Checked)
            OnOpenCloseChanged(null, null);        

          iTop = _destTree.toolStrip1.Top + _destTree.toolStrip1.Height + 6;
          columns.Clear();
          columns.Add(new KeyValuePair<string, int>(_destTree.m_root.sClass, 0));
          _destTree.PlaceChildrenInColumns(_destTree.m_root.sClass, _destTree.m_root.listChildren, columns);
          _destTree.LocateChildren(_destTree.m_root.listChildren, columns, ref iTop);

          if(_destTree.iconButton.Checked)
            _destTree.OnOpenCloseChanged(null, null);  
        }
      }
    }
    #endregion

    #region -- Finder / Navigation methods --

    /// <summary>
    /// Searches the specified item and its overlay descendants for the first overlay object whose class is one of 
    /// the overlay items and returns its tag.
    /// </summary>
    /// <param name="tsi">The tool strip item to start the search at</param>
    /// <param name="listOverlayItems">Overlay item classes to search for</param>
    /// <returns>object or null</returns>
    public object OverlayTag(ToolStripItem tsi, List<string> listOverlayItems)
    {
      // Returns null when the item is not in this tree or no overlay of a listed class is found.
      object tag = null;

      TreeNode tn = FindNode(m_root, tsi);
      if (tn != null)
      {
        // Search the descendants for the first overlay item
        tn = FindFirstOverlayNode(tn, listOverlayItems);
        if (tn != null)
          tag = tn.tsiNode.Tag;
      }
      return tag;
    }

    /// <summary>
    /// Returns all descendants of any overlay items of the specified tool strip item
    /// </summary>
    /// <param name="tsi"></param>
    /// <returns></returns>
    public List<ToolStripItem> AllOverlays(ToolStripItem tsi)
    {
      // Walks an explicit stack. Only non-Displayable children are collected and descended into,
      // so a Displayable child ends the search down that branch. The start item itself is never
      // included.
      List<ToolStripItem> toolStripItems = new List<ToolStripItem>();

      TreeNode node = FindNode(m_root, tsi);
      if (node != null)
      {
        Stack<TreeNode> nodeStack = new Stack<TreeNode>();
        nodeStack.Push(node);
        while (nodeStack.Count > 0)
        {
          node = nodeStack.Pop();
          foreach (TreeNode treeNode in node.listChildren)
          {
            if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.None)
            {
              toolStripItems.Add(treeNode.tsiNode);
              nodeStack.Push(treeNode);
            }
          }
        }
      }
      return toolStripItems;
    }

    /// <summary>
    /// A Displayable start node never matches, but its non-Displayable children are still searched
    /// in order. For example, a Displayable start with children [A (class X, overlay), B
    /// (Displayable)] and list {X} returns A; B's subtree is never entered.
    /// </summary>
    private TreeNode FindFirstOverlayNode(TreeNode tnStart, List<string> listOverlayItems)
    { 
      TreeNode tn=null;

      if ((tnStart.flags & NodeFlags.Displayable) == NodeFlags.None && 
          listOverlayItems.Contains(tnStart.sClass))
        tn = tnStart;
      else
      { 
        // Check decendents 
        foreach (TreeNode treeNode in tnStart.listChildren)
        {
          if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.None)
          {
            if ((tn = FindFirstOverlayNode(treeNode, listOverlayItems)) != null)
              break;
          }
        }
      }
      return tn;
    }

    /// <summary>
    /// Walks from the item itself up the parent links. Because the root is created Displayable, any
    /// item found in this tree yields at least the root item, and an unknown item yields null.
    /// </summary>
    public ToolStripItem DisplayableParent(ToolStripItem tsiOverlay)
    {
      ToolStripItem toolStripItem = null;
      TreeNode node = FindNode(m_root, tsiOverlay);
      while (node != null)
      {
        if ((node.flags & NodeFlags.Displayable) == NodeFlags.Displayable)
          break;
        node = node.tsiParent;
      }

      if (node != null)
        toolStripItem = node.tsiNode;

      return toolStripItem;
    }

    /// <summary>
    /// Removes the child nodes of the specified tool strip item
    /// </summary>
    /// <param name="tsi"></param>
    public void RemoveChildren(ToolStripItem tsi)
    {
      TreeNode node = FindNode(m_root, tsi);
      if (node != null)
      {
        // A copy is iterated because RemoveNode removes each child from node.listChildren. No
        // relayout or resize follows, unlike RemoveItem.
        List<TreeNode> listChildren = new List<TreeNode>(node.listChildren);
        for (int i = 0; i < listChildren.Count; i++)
        {
          RemoveNode(listChildren[i]);
        }
      }
    }

    /// <summary>
    /// Returns all descentants of the specified tool strip item
    /// </summary>
    /// <param name="tsi"></param>
    /// <returns></returns>
    public List<ToolStripItem> AllDescendants(ToolStripItem tsi)
    {
      // The stack is seeded with the direct children, so the last child pops first. Children [A,
      // B] where A has child A1 give [B, A, A1]. The item itself is not included.
      List<ToolStripItem> toolStripItems = new List<ToolStripItem>();

      TreeNode node = FindNode(m_root, tsi);
      if (node != null)
      {
        Stack<TreeNode> nodeStack = new Stack<TreeNode>(node.listChildren);
        while (nodeStack.Count > 0)
        {
          node = nodeStack.Pop();
          toolStripItems.Add(node.tsiNode);
          foreach (TreeNode treeNode in node.listChildren)
          {
            nodeStack.Push(treeNode);
          }
        }
      }
      return toolStripItems;
    }
      #endregion

    #region -- Constructor(s) --
    public ToolbarTree(string sRootClass, string sRootKey, ToolStripItem tsi)
    {
      // Must run first because the steps below use toolStrip1.
      InitializeComponent();

      m_root = new TreeNode();
      m_root.sClass  = sRootClass;
      m_root.sKey    = sRootKey;
      m_root.tsiNode = tsi;
      // The root is Displayable, which anchors the upward walks in DisplayableParent and
      // DrawBranches.
      m_root.flags   = NodeFlags.Visible | NodeFlags.Displayable;

      // Tweak the toolstrip
      toolStrip1.Size = new Size(tsi.Width + 2, tsi.Height);
      // Removes the designer placeholder button so the root strip holds only the given item.
      toolStrip1.Items.Clear();
      tsi.BackColor = System.Drawing.SystemColors.Control;
      tsi.Margin = new Padding(0,0,0,1);
      toolStrip1.Items.Add(tsi);

      OnOpenCloseChanged(null, null);
      // Size is computed again once the window handle exists.
      this.HandleCreated += new EventHandler(OnHandleCreated);
    }

    private void OnHandleCreated(object sender, EventArgs e)
    {
      OnOpenCloseChanged(null, null);
    }
    #endregion

    #region -- Raw Tree operations --
    /// <summary>
    /// Depth-first pre-order search by reference; the first match wins.
    /// </summary>
    private TreeNode FindNode(TreeNode tnSearch, ToolStripItem tsi)
    {
      TreeNode tnFound = null;

      if (tnSearch.tsiNode == tsi)
      {
        tnFound = tnSearch;
      }
      else
      {
        foreach (TreeNode tn in tnSearch.listChildren)
        {
          TreeNode tnHit;

          if ((tnHit = FindNode(tn,tsi)) != null)
          {
            tnFound = tnHit;
            break;
          }
        }
      }
      return tnFound;
    }

    /// <summary>
    /// Same search by key with string equality. With duplicate keys, the first node in pre-order
    /// wins.
    /// </summary>
    private TreeNode FindNode(TreeNode tnSearch, string sKey)
    {
      TreeNode tnFound = null;

      if (tnSearch.sKey == sKey)
      {
        tnFound = tnSearch;
      }
      else
      {
        foreach (TreeNode tn in tnSearch.listChildren)
        {
          TreeNode tnHit;

          if ((tnHit = FindNode(tn, sKey)) != null)
          {
            tnFound = tnHit;
            break;
          }
        }
      }
      return tnFound;
    }

    public void AddChild(string sParentKey, string sClass, string sKey, ToolStripItem tsi, NodeFlags flags)
    {
      // An unknown parent key means the item is not added at all.
      TreeNode tnParent = FindNode(m_root, sParentKey);
      if (tnParent != null)
      {
        // Create a tool strip container and add the tsi to it
        ToolStrip toolStripContainer = new TreeToolStrip();
        // Styled like toolStrip1 in InitializeComponent so child strips match the root.
        toolStripContainer.BackColor = System.Drawing.Color.FromArgb(194,224,255);
        toolStripContainer.Dock = System.Windows.Forms.DockStyle.None;
        toolStripContainer.GripMargin = new System.Windows.Forms.Padding(2,2,2,1);
        toolStripContainer.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        tsi.BackColor = System.Drawing.SystemColors.Control;
        tsi.Margin = new Padding(0, 0, 0, 1);
        toolStripContainer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tsi });
        toolStripContainer.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
        toolStripContainer.Location = new System.Drawing.Point(3, 3);
        toolStripContainer.Name = "toolStripContainer" + sKey;
        toolStripContainer.Size = new Size(tsi.Width + 2, tsi.Height+2);
        toolStripContainer.Text = "toolStripContainer" + sKey;
        // Non-Displayable nodes still get a strip in Controls, but it stays hidden.
        toolStripContainer.Visible = (flags & NodeFlags.Displayable) == NodeFlags.Displayable;

        TreeNode tn = new TreeNode();
        tn.sClass  = sClass;
        tn.sKey    = sKey;
        tn.tsiNode = tsi;
        tn.flags   = flags;
        tn.tsiParent  = tnParent;
        // Appended last, so the new node is laid out and drawn after its existing siblings.
        tnParent.listChildren.Add(tn);
        this.Controls.Add(toolStripContainer);
        // The layout is always rebuilt, but the control is resized only while expanded.
        int iTop=toolStrip1.Top + toolStrip1.Height + 6;
        List<KeyValuePair<string,int>> columns = new List<KeyValuePair<string,int>>();
        columns.Add(new KeyValuePair<string,int>(m_root.sClass,0));
        PlaceChildrenInColumns(m_root.sClass, m_root.listChildren, columns);
        LocateChildren(m_root.listChildren, columns, ref iTop);

        // Force repaint 
        if (iconButton.Checked)
          OnOpenCloseChanged(null, null);        
      }
    }

    public List<ToolStripItem> FindOverLayedChildren(ToolStripItem _toolStripItem)
    {
      List<ToolStripItem> _toolStripItems = new List<ToolStripItem>();

      // Unlike AllOverlays, every descendant is examined, so overlays below Displayable
      // descendants are included too.
      TreeNode _tNode = FindNode(m_root, _toolStripItem);
      TreeNode[] _allTreeNodes = FindAllTreeNodes(_tNode);

      foreach (TreeNode _tnode in _allTreeNodes)
      {
        if ((_tnode.flags & NodeFlags.Displayable) == NodeFlags.None)
        {
          _toolStripItems.Add(_tnode.tsiNode);
        }
      }

      return _toolStripItems;
    }

    /// <summary>
    /// Pre-order array of all descendants, excluding treeNode itself.
    /// </summary>
    private TreeNode[] FindAllTreeNodes(TreeNode treeNode)
    {
      List<TreeNode> _treeNodes = new List<TreeNode>();

      foreach (TreeNode _tNode in treeNode.listChildren)
      {
        _treeNodes.Add(_tNode);
        if (_tNode.listChildren.Count > 0)
        {
          _treeNodes.AddRange(FindAllTreeNodes(_tNode));
        }
      }

      return _treeNodes.ToArray();
    }
    #endregion

    #region -- Public methods --

    /// <summary>
    /// Displayable controls whether a node gets a visible strip and a layout slot. Visible and
    /// Active are not tested anywhere in this class.
    /// </summary>
    [Flags]
    public enum NodeFlags
    {
      None        = 0x0000,
      Displayable = 0x0001,
      Visible     = 0x0002,
      Active      = 0x0004,
    }

    public bool Expanded
    {
      get
      {
        return iconButton.Checked;
      }
      set
      {
        // After the check state changes, the size is recomputed directly.
        iconButton.Checked = value;
        OnOpenCloseChanged(null, null);
      }
    }

    public ToolStripItem FindItem(string sKey)
    {
      TreeNode tn = FindNode(m_root, sKey);
      if (tn != null)
        return tn.tsiNode;
      return null;
    }

    public bool Contains(string sKey)
    {
      return FindNode(m_root, sKey) != null;
    }

    public bool Contains(ToolStripItem tsi)
    {
      bool bFound = false;

      if (FindNode(m_root, tsi) != null)
      {
        bFound = true;
      }
      return bFound;
    }

    public bool IsVisible(string sKey)
    {
      TreeNode tn = FindNode(m_root, sKey);
      // True only for an existing Displayable node whose item is checked. The item must be a
      // ToolStripButton for the cast.
      return tn != null && (((tn.flags & NodeFlags.Displayable) == NodeFlags.Displayable) && ((ToolStripButton)tn.tsiNode).Checked);
    }

    #endregion

    #region --- Layout controls ---
    /// <summary>
    /// Pre-order walk that places each Displayable node at its column's x and the current iTop.
    /// Root children A (with Displayable child A1) and B, starting at T, give A at T, A1 at T with
    /// iTop becoming T+29, and B at T+29 with iTop becoming T+58. The return value tells the caller
    /// whether any node in the list was Displayable.
    /// </summary>
    private bool LocateChildren(List<TreeNode> children, List<KeyValuePair<string,int>> columns, ref int iTop)
    {
      bool bChildDisplayable = false;
      foreach (TreeNode treeNode in children)
      {
        if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.Displayable)
        {
          int columnIndex;
          int columnDepth=0;
          TreeNode cur;
          // Column depth counts ancestors of the same class, so a "Cam" node below one "Cam"
          // ancestor uses column "Cam.1".
          for (cur = treeNode.tsiParent; cur != null; cur=cur.tsiParent)
          {
            if (cur.sClass == treeNode.sClass)
              columnDepth++;
          }
          string columnName = treeNode.sClass + "." + columnDepth.ToString();
          // PlaceChildrenInColumns must have run on the same list first, so that every column name
          // exists here.
          for (columnIndex=0;
               columnIndex<columns.Count && columns[columnIndex].Key != columnName;
               columnIndex++) ;

          if (treeNode.tsiNode != null && treeNode.tsiNode.Owner != null)
          {
            SetControlLocationProperty(treeNode.tsiNode.Owner, new System.Drawing.Point(toolStrip1.Left + 2 + toolStrip1.Width / 4 + COL_WIDTH * columns[columnIndex].Value, iTop));
          }
          // Move its children below it in a Top/Bottom sense
          bChildDisplayable = true;
        }

        // Layout the child nodes
        if (!LocateChildren(treeNode.listChildren, columns, ref iTop))
        {
          // Only increase the Top when the control is visible
          if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.Displayable)
            iTop += ROW_HEIGHT;
        }
      }

      return bChildDisplayable;
    }


    /// <summary>
    /// Assigns each Displayable class-and-depth a column number, at least one right of its nearest
    /// Displayable ancestor's column. The root's direct children may share column 0, and their x
    /// position is already indented by the quarter-width offset in LocateChildren.
    /// </summary>
    private void PlaceChildrenInColumns(string sVisibleParent, List<TreeNode> children, List<KeyValuePair<string,int>> columns)
    {
        int sParentColumnIndex;
        for (sParentColumnIndex = 0;
             sParentColumnIndex < columns.Count && columns[sParentColumnIndex].Key != sVisibleParent;
             sParentColumnIndex++) ;

      foreach (TreeNode treeNode in children)
      {
        string nextParent = sVisibleParent;
        if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.Displayable)
        {
          int columnIndex;
          int columnDepth=0;
          // The root entry at index 0 adds no step, so the root's children start at column 0.
          int leftColumn = columns[sParentColumnIndex].Value;
          if (sParentColumnIndex > 0)
            leftColumn++;
          TreeNode cur;
          for (cur = treeNode.tsiParent; cur != null; cur=cur.tsiParent)
          {
            if (cur.sClass == treeNode.sClass)
              columnDepth++;
          }
          string columnName = treeNode.sClass + "." + columnDepth.ToString();
          for (columnIndex=0;
               columnIndex<columns.Count && columns[columnIndex].Key != columnName;
               columnIndex++) ;
          // See if there are any gaps which are feasible for 
          if (columnIndex == columns.Count)
          {
            // The column does not already exist
            // See if there is a gap which it fits into
            bool bFound = false;
            while (!bFound)
            {
              bFound = true;
              for (int i = 1; i < columns.Count; i++)
                if (columns[i].Value == leftColumn)
                {
                  leftColumn++;
                  bFound = false;
                  break;
                }
            }
            columns.Add(new KeyValuePair<string,int>(columnName, leftColumn));
          }
          else if (leftColumn > columns[columnIndex].Value)
            // The column does already exist
            columns[columnIndex] = new KeyValuePair<string,int>(columns[columnIndex].Key, leftColumn);

          // Compact any columns leaving holes if necessary
          for (int i = 0; i < columns.Count; i++)
          {
            int col;
            for (col = 1; col < columns.Count && columns[col].Value != i; col++) ;
            if (col == columns.Count)
            {
              // Move all columns left of this down one
              for (col = 1; col < columns.Count; col++)
                if (columns[col].Value > i)
                  columns[col] = new KeyValuePair<string,int>(columns[col].Key, columns[col].Value - 1);
            }
          }
          nextParent = columnName;
        }
        // Every node is recursed into, including overlays, which pass on their Displayable
        // ancestor's column name.
        PlaceChildrenInColumns(nextParent, treeNode.listChildren, columns);
      }
    }

    private void DrawBranches(System.Drawing.Graphics g, TreeNode tnParent, List<TreeNode> children)
    {
      // Go up to the first Displayable parent
      TreeNode tnDisplayed=tnParent;
      // Lines start at the nearest Displayable node, so children under hidden overlays connect to
      // a visible strip.
      while (tnDisplayed.tsiParent != null && (tnDisplayed.flags & NodeFlags.Displayable) == NodeFlags.None)
        tnDisplayed = tnDisplayed.tsiParent;

      // Half-sizes are taken from the parent's strip and also used to offset child ends.
      int bitmapHeight   = tnDisplayed.tsiNode.Owner.Height/2;
      int bitmapHalfWidth = tnDisplayed.tsiNode.Owner.Width/2;
      Point parentPoint = new Point(tnDisplayed.tsiNode.Owner.Left + ((tnDisplayed == m_root) ? 4 : bitmapHalfWidth), 
                                      tnDisplayed.tsiNode.Owner.Top + bitmapHeight);
      Point findPoint = parentPoint;
      foreach (TreeNode treeNode in children)
      {
        if ((treeNode.flags & NodeFlags.Displayable) == NodeFlags.Displayable)
        {
          Point childPoint = new Point(treeNode.tsiNode.Owner.Left + treeNode.tsiNode.Owner.Width/2,
                                       treeNode.tsiNode.Owner.Top + treeNode.tsiNode.Owner.Height/2);
          // A child in the same column as the parent is stacked below it. A vertical line joins it
          // to the previous stacked point, which then moves down to this child.
          if (treeNode.tsiNode.Owner.Left == tnDisplayed.tsiNode.Owner.Left)
          {
            // We are wrapping, draw a vertical line from previous find to this guy
            g.DrawLine((tnDisplayed==m_root) ? Pens.Black : Pens.CornflowerBlue, 
              new Point(findPoint.X, findPoint.Y+bitmapHeight),
              new Point(childPoint.X, childPoint.Y-bitmapHeight));
            // Remember our new find point
            findPoint = childPoint;
          }
          else
          {
            // A child on the parent's row gets a straight line from the parent's right edge to the
            // child's left edge.
            if (treeNode.tsiNode.Owner.Top == tnDisplayed.tsiNode.Owner.Top)
            {
              // Same row, just write a line to the node
              g.DrawLine((tnDisplayed==m_root) ? Pens.Black : Pens.CornflowerBlue, 
                new Point(parentPoint.X + bitmapHalfWidth, parentPoint.Y),
                new Point(childPoint.X - bitmapHalfWidth, childPoint.Y));
            }
            else
            {
              // Need to draw two lines
              if (tnDisplayed==m_root)
                g.DrawLine((tnDisplayed==m_root) ? Pens.Black : Pens.CornflowerBlue, 
                  new Point(findPoint.X, findPoint.Y+bitmapHeight),
                  new Point(parentPoint.X, childPoint.Y));
              else
              {
                // Any other child gets an L-shape: down from the parent (from the last stacked
                // point for the root) to the child's row, then across to its left edge. Lines from
                // the root use black and all others use CornflowerBlue.
                g.DrawLine((tnDisplayed==m_root) ? Pens.Black : Pens.CornflowerBlue,
                  new Point(parentPoint.X, parentPoint.Y+bitmapHeight),
                  new Point(parentPoint.X, childPoint.Y));
              }
              g.DrawLine((tnDisplayed==m_root) ? Pens.Black : Pens.CornflowerBlue, 
                         new Point(parentPoint.X, childPoint.Y),
                         new Point(childPoint.X - bitmapHalfWidth, childPoint.Y));
            }
          }
        }
        // Put branches down children
        DrawBranches(g,treeNode,treeNode.listChildren);
      }
    }

    /// <summary>
    /// Border pens are made per paint and disposed in finally. An exception is traced and not
    /// rethrown, which also skips base.OnPaint.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      Pen penShadow = null;
      Pen penHighLight = null;

      try
      {
        if (m_root != null && m_root.tsiNode != null  && m_root.tsiNode.Owner != null)
        {
          // Draw all the branches that connect our controls
          DrawBranches(e.Graphics, m_root, m_root.listChildren);
        }

        penShadow = new Pen(Color.FromArgb(196,153,43));
        penHighLight = new Pen(Color.FromArgb(230,215,43));

        // When expanded with content below the header, the frame outlines the whole control, with
        // a step at the icon button's left that marks off the header. Otherwise only the header
        // area left of the icon button is framed.
        if (iconButton.Checked && this.Height != toolStrip1.Top+toolStrip1.Height+1)
        {
          e.Graphics.DrawLine(penShadow, new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom-1), new Point(this.ClientRectangle.Left, this.ClientRectangle.Top));
          e.Graphics.DrawLine(penShadow, new Point(this.ClientRectangle.Left, this.ClientRectangle.Top), new Point(iconButton.Left-3, this.ClientRectangle.Top));
          e.Graphics.DrawLine(penShadow, new Point(iconButton.Left-3, toolStrip1.Top + toolStrip1.Height + 3), new Point(this.ClientRectangle.Right-1, toolStrip1.Top + toolStrip1.Height + 3));
          e.Graphics.DrawLine(penHighLight, new Point(this.ClientRectangle.Right-1, toolStrip1.Top + toolStrip1.Height + 3), new Point(this.ClientRectangle.Right-1, this.ClientRectangle.Bottom-1));
          e.Graphics.DrawLine(penHighLight, new Point(this.ClientRectangle.Right-1, this.ClientRectangle.Bottom-1), new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom-1));
          e.Graphics.DrawLine(penHighLight, new Point(iconButton.Left-3, this.ClientRectangle.Top), new Point(iconButton.Left-3, toolStrip1.Top + toolStrip1.Height + 3));
        }
        else
        {
          e.Graphics.DrawLine(penShadow, new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom-1), new Point(this.ClientRectangle.Left, this.ClientRectangle.Top));
          e.Graphics.DrawLine(penShadow, new Point(this.ClientRectangle.Left, this.ClientRectangle.Top), new Point(iconButton.Left-3, this.ClientRectangle.Top));
          e.Graphics.DrawLine(penHighLight, new Point(iconButton.Left-3, this.ClientRectangle.Top), new Point(iconButton.Left-3, this.ClientRectangle.Bottom-1));
          e.Graphics.DrawLine(penHighLight, new Point(iconButton.Left-3, this.ClientRectangle.Bottom-1), new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom-1));
        }


        base.OnPaint(e);
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
      finally
      {
        if (penShadow != null) penShadow.Dispose();
        if (penHighLight != null) penHighLight.Dispose();
      }

    }
    /// <summary>
    /// Wired to the icon button's CheckedChanged and toolStrip1's SizeChanged. When collapsed, the
    /// size is icon button right + 3 by header bottom + 1; with the button at 31, width 9, and the
    /// strip at top 3, height 23, that is 43 by 27.
    /// </summary>
    private void OnOpenCloseChanged(object sender, EventArgs e)
    {
      // Set the virtual height based on open/close status
      try
      {
        int iVisibleHeight = toolStrip1.Top + toolStrip1.Height + 1;
        // Calculate the width
        int iWidth=iconButton.Left + iconButton.Width + 3;

        if(iconButton.Checked)
        {
          // When expanded, every visible ToolStrip, including the root strip, can widen or
          // lengthen the control, with margins of 3 pixels right and 1 pixel below.
          foreach (Control ctrl in Controls)
          {
            if (ctrl is ToolStrip)
            {
              if (ctrl.Visible)
              {
                if (ctrl.Left + ctrl.Width + 3 > iWidth)
                  iWidth = ctrl.Left + ctrl.Width + 3;
              }
              if (ctrl.Visible)
              {
                if (ctrl.Top + ctrl.Height + 1> iVisibleHeight)
                  iVisibleHeight = ctrl.Top + ctrl.Height + 1;
              }
            }
          }
        }

        SetControlMinimumSizeProperty(this, new Size(iWidth, iVisibleHeight));
        // Minimum and maximum are set equal, which pins the control to exactly this size.
        SetControlMaximumSizeProperty(this, this.MinimumSize);

        InvalidateControl(this);
      }
      catch (Exception ex)
      {
        Tracer.Exception(ex);
      }
    }

    private delegate void SetControlSizePropertyDelegate(Control ctrl, Size sz);
    private void SetControlMinimumSizeProperty(Control ctrl, Size sz)
    {
      try
      {
        // Exceptions are swallowed, so a failed update leaves the previous size.
        if (InvokeRequired)
          ctrl.Invoke(new SetControlSizePropertyDelegate(SetControlMinimumSizeProperty), ctrl, sz);
        else
          ctrl.MinimumSize = sz;
      }
      catch (Exception)
      {
        // do not do anything here
      }
    }

    private void SetControlMaximumSizeProperty(Control ctrl, Size sz)
    {
      try
      {
        if (InvokeRequired)
          ctrl.Invoke(new SetControlSizePropertyDelegate(SetControlMaximumSizeProperty), ctrl, sz);
        else
          ctrl.MaximumSize = sz;
      }
      catch (Exception)
      {
        // do not do anything here
      }
    }

    private delegate void SetControlPointPropertyDelegate(Control ctrl, Point sz);
    private void SetControlLocationProperty(Control ctrl, Point loc)
    {
      try
      {
        if (InvokeRequired)
          ctrl.Invoke(new SetControlPointPropertyDelegate(SetControlLocationProperty), ctrl, loc);
        else
          ctrl.Location = loc;
      }
      catch (Exception)
      {
        // do not do anything here
      }
    }

    /// <summary>
    /// Invalidate during a different thread
    /// </summary>
    /// <param name="ctrl"></param>
    private void InvalidateControl(Control ctrl)
    {
      try
      {
        // Off the UI thread this control's own Invalidate is invoked; the only caller passes this.
        if (InvokeRequired)
          ctrl.Invoke(new MethodInvoker(Invalidate));
        else
          ctrl.Invalidate();
      }
      catch (Exception)
      {
        // do not do anything here
      }
    }

    /// <summary>
    /// Dispose during a different thread
    /// </summary>
    /// <param name="ctrl"></param>
    private void DisposeControl(Control ctrl)
    {
      try
      {
        // A control whose handle was never created is left undisposed.
        if (ctrl.IsHandleCreated)
        {
          if (ctrl.InvokeRequired)
            ctrl.Invoke(new MethodInvoker(ctrl.Dispose));
          else
            ctrl.Dispose();
        }
      }
      catch (Exception)
      {
        // do not do anything here
      }
    }

    #endregion

    #region -- Additional classes --
    private class TreeToolStrip : ToolStrip
    {
      /// <summary>
      /// On a mouse-activation message, the strip takes focus if it can and lacks it, before
      /// default handling runs.
      /// </summary>
      private const int WM_MOUSEACTIVATE = 0x21;
      protected override void WndProc(ref System.Windows.Forms.Message m)
      {
        if (m.Msg == WM_MOUSEACTIVATE && CanFocus && !Focused)
          Focus();
        base.WndProc(ref m);
      }
    }
    #endregion

    #region -- Component Designer generated code

    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Hosts the root item once the constructor replaces the placeholder toolStripButton1;
    /// iconButton is the expand/collapse toggle.
    /// </summary>
    private TreeToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton toolStripButton1;
    private IconButton iconButton;

    #endregion

    #region -- Component Designer generated code
    /// <summary>
    /// Designer layout: the root strip sits at (3, 3) and the icon button at x 31 to its right.
    /// Both of their change events are wired to OnOpenCloseChanged.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolbarTree));
      this.toolStrip1 = new Norrato.TOFDS.UserInterface.ToolbarTree.TreeToolStrip();
      this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
      this.iconButton = new Norrato.TOFDS.UserInterface.UserControls.IconButton();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip1
      // 
      this.toolStrip1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
      this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
      this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(2, 2, 2, 1);
      this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
      this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
      this.toolStrip1.Location = new System.Drawing.Point(3, 3);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(24, 23);
      this.toolStrip1.TabIndex = 3;
      this.toolStrip1.Text = "toolStrip1";
      this.toolStrip1.SizeChanged += new System.EventHandler(this.OnOpenCloseChanged);
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton1.Image = null;
      this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Size = new System.Drawing.Size(22, 20);
      this.toolStripButton1.Text = "toolStripButton1";
      // 
      // iconButton
      // 
      this.iconButton.ButtonDownIcon = g_iconOpen;
      this.iconButton.ButtonUpIcon = g_iconClose;
      this.iconButton.Checked = false;
      this.iconButton.CheckStyle = true;
      this.iconButton.Location = new System.Drawing.Point(31, 3);
      this.iconButton.Name = "iconButton";
      this.iconButton.Size = new System.Drawing.Size(9, 9);
      this.iconButton.TabIndex = 4;
      this.iconButton.CheckedChanged += new System.EventHandler(this.OnOpenCloseChanged);
      // 
      // ToolbarTree
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.toolStrip1);
      this.Controls.Add(this.iconButton);
      this.Name = "ToolbarTree";
      this.Size = new System.Drawing.Size(150, 185);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
