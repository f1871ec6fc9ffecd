/*
 * Provides a split panel for picking saved snapshots. The top half holds a tree with two group
 * nodes, "by date" and "by name", and the bottom half is a read-only rich text box. A group is
 * filled from SnapShotManager.AllSnapShots() the first time it is clicked or checked while empty.
 * Clicking a snapshot node writes its details into the text box as RTF. Double-clicking that same
 * node raises OpenSnapshotEvent, unless check boxes are on. Each snapshot node's context menu
 * deletes the snapshot and removes its nodes from both groups. The click and double-click handlers
 * share the last clicked node through nodeSingleClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    internal class SnapshotSelectPanel : SplitContainer
    {
       
        /// <summary>
        /// Keys passed to Localization.LocalizeString for the group captions, the detail captions
        /// and the context menu texts.
        /// </summary>
        private enum MsgIds : int
        {
            ByDateNode, ByNameNode, InfoName, InfoDate,
            InfoAuthor,InfoCompany,InfoComments,MenuDelete,MenuCancel,NoDetails,InfoFileNames
        };

        #region Events

        /// <summary>
        /// Raised by the double-click handler with the chosen snapshot, only when it has
        /// subscribers and check boxes are off.
        /// </summary>
        internal event SnapShotEventHandler OpenSnapshotEvent;
        #endregion Events

        #region Private Members
        private TreeView treeViewDataExplorer;

        private ImageList imageListDFEIcons;
        
        private IContainer components;

        private ToolTip toolTips;

        private RichTextBox snapshotDetails;

        /// <summary>
        /// Node from the most recent NodeMouseClick; the double-click handler opens a snapshot only
        /// when it is the same node.
        /// </summary>
        private TreeNode nodeSingleClick;
        
        #endregion Private Members

        
        #region Public Members

        /// <summary>
        /// Turns tree check boxes on or off. While they are on, double-clicking a snapshot raises
        /// no event, and checking a group node checks or unchecks all of its children.
        /// </summary>
        public bool MultiSelect
        {
            set { treeViewDataExplorer.CheckBoxes = value; }
            get { return treeViewDataExplorer.CheckBoxes; }
        }
        #endregion Public Members
        /// <summary>
        /// Stored in the Tag of the two group nodes so PopulateTreeView(TreeNode) can tell which
        /// list to build.
        /// </summary>
        private enum NodeTypes
        {
            ByDateNode,
            ByNameNode
        };
        
        #region Constructor


        public SnapshotSelectPanel()
        {
          
            // Setup order matters: the tree must hold its group nodes before Nodes[0] is selected,
            // or the index lookup throws.
            InitializeComponent();
            Localization.Localize(this, toolTips);
            treeViewDataExplorer.LabelEdit = false;
            treeViewDataExplorer.Nodes.Clear();
            treeViewDataExplorer.ImageList = imageListDFEIcons;
            this.PopulateTreeView();
            this.treeViewDataExplorer.SelectedNode = this.treeViewDataExplorer.Nodes[0];
            // Simulates a left click on the first group so the by-date list is filled and visible
            // without user action.
            TreeNodeMouseClickEventArgs _mouseArgs = new TreeNodeMouseClickEventArgs(
                                            treeViewDataExplorer.SelectedNode, MouseButtons.Left, 1, 0, 0);
            this.OnTreeViewNodeMouseClick(treeViewDataExplorer, _mouseArgs);

        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Builds the two empty group nodes. ImageIndex 1 is the marker every handler uses to tell
        /// a group from a snapshot node (index 2), so new group nodes must keep it.
        /// </summary>
        private void PopulateTreeView()
        {
            try
            {
                TreeNode _nodeProjects = new TreeNode(Localization.LocalizeString(MsgIds.ByDateNode));
                _nodeProjects.ImageIndex = 1;
                _nodeProjects.SelectedImageIndex = 0;
                _nodeProjects.Tag = NodeTypes.ByDateNode;
                this.treeViewDataExplorer.Nodes.Add(_nodeProjects);
                TreeNode _nodeData = new TreeNode(Localization.LocalizeString(MsgIds.ByNameNode));
                _nodeData.ImageIndex = 1;
                _nodeData.SelectedImageIndex = 0;
                _nodeData.Tag = NodeTypes.ByNameNode;
                this.treeViewDataExplorer.Nodes.Add(_nodeData);

            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        /// <summary>
        /// Makes one snapshot node that carries its SnapShotData in Tag and has its own context
        /// menu. The delete item's Tag points back to the node, which is how OnDeleteSnapShot finds
        /// what to delete.
        /// </summary>
        private TreeNode CreateNode(SnapShotData _data, NodeTypes _nodeTypes)
        {
            ContextMenuStrip _context = new ContextMenuStrip();
            TreeNode _newTreeNode = new TreeNode(_data.Name);
            _newTreeNode.ImageIndex = 2;
            _newTreeNode.SelectedImageIndex = 2;
             _newTreeNode.Tag = _data;

            _context.Items.Add(Localization.LocalizeString(MsgIds.MenuDelete), null,new EventHandler(OnDeleteSnapShot));
            _context.Items[0].Tag = _newTreeNode;

            if (_context.Items.Count > 0)
            {
                _context.Items.Add(new ToolStripSeparator());
                _context.Items.Add(Localization.LocalizeString(MsgIds.MenuCancel));
                _newTreeNode.ContextMenuStrip = _context;
            }

            return _newTreeNode;

        }

        /// <summary>
        /// Sorts newest first, because y is compared to x; equal modification times fall back to
        /// ascending name order. Example: if x was modified later than y, DateTime.Compare(y, x) is
        /// -1, so x comes before y.
        /// </summary>
        private static int SnapShotCompareDate(SnapShotData x, SnapShotData y)
        {
            int _compare = DateTime.Compare(y.ModifiedDate, x.ModifiedDate);
            
            if( _compare == 0)
            {
                return String.Compare(x.Name, y.Name);
            }
            return _compare;
        }

        /// <summary>
        /// Fills a group node's children from the manager. Only nodes whose Tag is a NodeTypes
        /// value are handled, and any exception is traced rather than shown.
        /// </summary>
        private void PopulateTreeView(TreeNode node)
        {
            try
            {
                if (node.Tag is NodeTypes)
                {
                    SnapShotData[] _allProjects = new SnapShotData[0];

                    NodeTypes _nodeType = (NodeTypes)node.Tag;

                    switch(_nodeType)
                    {
                    case NodeTypes.ByDateNode:
                            _allProjects = SnapShotManager.AllSnapShots();
                            // Array.Sort is not stable, but ties are broken by name, so only
                            // snapshots with the same time and the same name can end up in varying
                            // order.
                            Array.Sort<SnapShotData>( _allProjects, new Comparison<SnapShotData>(SnapShotCompareDate));
                        break;
                    case NodeTypes.ByNameNode:
                            // The by-name group keeps the order in which the manager returns the
                            // snapshots; no sort is applied here.
                            _allProjects = SnapShotManager.AllSnapShots();
                        break;
                    }
                    
                    foreach (SnapShotData project in _allProjects)
                    {
                        node.Nodes.Add(this.CreateNode(project, _nodeType));
                    }
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        private void OnTreeViewNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Stored before any other check so that a following double-click can match it,
                // even when the click itself does nothing else.
                nodeSingleClick = e.Node;
                // Clicks on expanded nodes are ignored, so neither population nor a details
                // refresh happens for them.
                if (!e.Node.IsExpanded)
                {
                    if (e.Node.ImageIndex == 1)
                    {
                        // Filling only an empty group keeps repeated clicks from adding duplicate
                        // children.
                        if (e.Node.Nodes.Count == 0)
                        {
                            PopulateTreeView(e.Node);
                        }
                    }
                    else
                    {
                        // Shown as a fallback when the node carries no SnapShotData; it is
                        // replaced below when the snapshot is found.
                        snapshotDetails.Text = Localization.LocalizeString(MsgIds.NoDetails);
                        if (e.Node != null && e.Node.Tag is  SnapShotData)
                        {
                            SnapShotData _snapshot = (e.Node.Tag as SnapShotData);
                            String _RtfBuffer = "";
                            // Color 1 (blue, underlined) is used for the captions and color 2
                            // (black) for the values. The field values are escaped before they are
                            // inserted into the RTF.
                            _RtfBuffer += @"{\rtf1\ansi\ansicpg1252\deff0\deflang2057{\fonttbl{\f0\fnil\fcharset0 Arial Unicode MS;}}";
                            _RtfBuffer += @"{\colortbl ;\red0\green0\blue255;\red0\green0\blue0;\red255\green0\blue0;\red0\green128\blue128;}";
                            _RtfBuffer += @"{\*\generator TOF-DS;}\viewkind4\uc1\pard\cf1\lang1033\ul\fs18 " + Localization.LocalizeString(MsgIds.InfoName) + @"\cf2\ulnone  " + EscapeRtf(_snapshot.Name) + @"\par";
                            _RtfBuffer += @"\cf1\ul " + Localization.LocalizeString(MsgIds.InfoFileNames) + @"\cf2\ulnone\par";
                            // Each result file is listed on its own tabbed line, by name without
                            // its extension.
                            foreach( SnapShotResultFile _file in _snapshot.Files)
                            {
                                _RtfBuffer += @"\tab " + EscapeRtf(System.IO.Path.GetFileNameWithoutExtension(_file.Name)) + @"\par";
                            }
                                                        
                            // Long date plus short time, both formatted with the current culture.
                            _RtfBuffer += @"\cf1\ul " + Localization.LocalizeString(MsgIds.InfoDate) + @"\cf2\ulnone  " + EscapeRtf(_snapshot.ModifiedDate.ToLongDateString() + " " + _snapshot.ModifiedDate.ToShortTimeString()) + @"\par";
                            _RtfBuffer += @"\cf1\ul " + Localization.LocalizeString(MsgIds.InfoAuthor) + @"\cf2\ulnone  " + EscapeRtf(_snapshot.Author) + @"\par";
                            _RtfBuffer += @"\cf1\ul " + Localization.LocalizeString(MsgIds.InfoCompany) + @"\cf2\ulnone  " + EscapeRtf(_snapshot.Company) + @"\par";
                            _RtfBuffer += @"\cf1\ul " + Localization.LocalizeString(MsgIds.InfoComments) + @"\cf2\ulnone  " + EscapeRtf(_snapshot.Comments) + @"\par";
                            _RtfBuffer += @"\pard\sa200\sl276\slmult1\cf0\lang9\f1\fs22\par";
                            _RtfBuffer += @"}";
                            
                            snapshotDetails.Rtf = _RtfBuffer;
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        private static string EscapeRtf(string _text)
        {
            if (_text == null)
            {
                return "";
            }
            System.Text.StringBuilder _sb = new System.Text.StringBuilder();
            foreach (char _c in _text)
            {
                if (_c == '\\' || _c == '{' || _c == '}')
                {
                    _sb.Append('\\').Append(_c);
                }
                else if (_c > 127)
                {
                    _sb.Append(@"\u").Append((int)(short)_c).Append('?');
                }
                else
                {
                    _sb.Append(_c);
                }
            }
            return _sb.ToString();
        }

        private void OnDeleteSnapShot(object sender, EventArgs e)
        {
            try
            {
                // The sender is the delete menu item built in CreateNode; its Tag leads to the
                // tree node, and the node's Tag leads to the snapshot.
                if (sender != null && sender is ToolStripItem)
                {
                    ToolStripItem _menuItem = (ToolStripItem)sender;
                    if (_menuItem.Tag != null && _menuItem.Tag is TreeNode)
                    {
                        TreeNode _node = (TreeNode)_menuItem.Tag;
                        if (_node.Tag != null && _node.Tag is SnapShotData)
                        {
                            // The snapshot's node is removed from both groups once it is deleted.
                            SnapShotData _deleted = _node.Tag as SnapShotData;
                            SnapShotManager.DeleteSnapshot(_deleted);
                            // Walks backwards so that removing a child does not shift the indices
                            // still to be visited. Matching is by Name, so every node with that
                            // name is removed from each group. A group not yet filled has nothing
                            // to remove and reads the manager's list when it is filled later.
                            foreach (TreeNode _group in treeViewDataExplorer.Nodes)
                                for (int i = _group.Nodes.Count - 1; i >= 0; i--)
                                    if (_group.Nodes[i].Tag is SnapShotData && ((SnapShotData)_group.Nodes[i].Tag).Name == _deleted.Name)
                                        _group.Nodes[i].Remove();
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        private void OnTreeViewNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // WinForms raises NodeMouseClick before NodeMouseDoubleClick, so this check ties
                // the double-click to the node the first click landed on.
                if (nodeSingleClick == e.Node)
                {
                    // Group nodes are never opened; only nodes whose Tag is SnapShotData lead to
                    // the event.
                    if (e.Node.ImageIndex != 1)
                    {
                        if (!this.MultiSelect)
                        {
                            SnapShotData _snapshot = null;
                            if (e.Node.Tag != null && e.Node.Tag is SnapShotData)
                            {
                                _snapshot = (SnapShotData)e.Node.Tag;
                            }

                            if (_snapshot != null)
                            {
                                if (OpenSnapshotEvent != null)
                                {
                                    SnapShotEventArgs _setupArgs = new SnapShotEventArgs(_snapshot);
                                    OpenSnapshotEvent(this, _setupArgs);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        /// <summary>
        /// Checking a group first fills it if it is empty, so the cascade below reaches its
        /// snapshots.
        /// </summary>
        private void OnTreeViewNodeAfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node.ImageIndex == 1)
                {
                    if (e.Node.Nodes.Count == 0)
                    {
                        PopulateTreeView(e.Node);
                    }
                }
                // Setting each child's Checked raises AfterCheck again for that child. Snapshot
                // nodes use ImageIndex 2, so the cascade stops one level down.
                if (e.Node.ImageIndex == 1 ||
                    e.Node.ImageIndex == 3)
                {
                    // set all child nodes to check state.
                    foreach (TreeNode _childNode in e.Node.Nodes)
                    {
                        _childNode.Checked = e.Node.Checked;
                    }
                }
            }
            catch (Exception _ex)
            {
                Tracer.Exception(_ex);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the tool tips and the image list.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Methods

        #region Designer Methods
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenSnapshotDialog));
            this.treeViewDataExplorer = new System.Windows.Forms.TreeView();
            this.snapshotDetails = new System.Windows.Forms.RichTextBox();
            this.imageListDFEIcons = new System.Windows.Forms.ImageList(this.components);
            this.Panel1.SuspendLayout();
            this.Panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Panel1
            // 
            this.Panel1.Controls.Add(this.treeViewDataExplorer);
            // 
            // Panel2
            // 
            this.Panel2.Controls.Add(this.snapshotDetails);
            // 
            // treeViewDataExplorer
            // 
            this.treeViewDataExplorer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewDataExplorer.Location = new System.Drawing.Point(0, 0);
            this.treeViewDataExplorer.Name = "treeViewDataExplorer";
            this.treeViewDataExplorer.Size = new System.Drawing.Size(333, 296);
            this.treeViewDataExplorer.TabIndex = 0;
            this.treeViewDataExplorer.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnTreeViewNodeMouseDoubleClick);
            this.treeViewDataExplorer.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnTreeViewNodeMouseClick);
            this.treeViewDataExplorer.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeViewNodeAfterCheck);
            // 
            // imageListDFEIcons
            // 
            this.imageListDFEIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDFEIcons.ImageStream")));
            this.imageListDFEIcons.TransparentColor = System.Drawing.Color.Magenta;
            this.imageListDFEIcons.Images.SetKeyName(0, "FolderOpen.bmp");
            this.imageListDFEIcons.Images.SetKeyName(1, "FolderClosed.bmp");
            this.imageListDFEIcons.Images.SetKeyName(2, "SampleFile.bmp");
            // 
            // snapshotDetails
            // 
            this.snapshotDetails.BackColor = System.Drawing.SystemColors.Window;
            this.snapshotDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.snapshotDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.snapshotDetails.Location = new System.Drawing.Point(3, 3);
            this.snapshotDetails.Name = "snapshotDetails";
            this.snapshotDetails.ReadOnly = true;
            this.snapshotDetails.Size = new System.Drawing.Size(319, 143);
            this.snapshotDetails.TabIndex = 0;
            this.snapshotDetails.Text = "";
            this.snapshotDetails.WordWrap = false;
            // 
            // SnapshotSelectPanel
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "SnapshotSelectPanel";
            this.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Size = new System.Drawing.Size(400, 400);
            this.SplitterDistance = 200;
            this.TabIndex = 1;
            this.Panel1.ResumeLayout(false);
            this.Panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Designer Methods
    }
}
