/*
 * Shows a live status panel for a set of status digests. AddDigest gives each digest a summary
 * label, a status label and a label-plus-icon pair for each boolean item. These are stacked above
 * a grid that InitGrid fills with actual and set-point rows, grouped by category and tagged with
 * instrument.name keys. A digest's StatusUpdate event goes through PostInvoke to
 * ProcessDigestStatusUpdate, which uses those keys to refresh grid values in place and then
 * re-stacks the labels. A click on the grid builds a menu whose items call ActivateItem on a
 * digest and rebuild the grid. ClearLayout, AddDigest, InitGrid and the menu builder lock the
 * digest list itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Linq;

using Norrato.TOFDS.Enums;
using Norrato.TOFDS.GlobalDefinitions;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.Forms;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// Panel control that owns one grid built in the designer plus labels and panels created at run
    /// time for each attached digest; digests are attached with AddDigest and detached all at once
    /// with ClearLayout.
    /// </summary>
    public class StatusDigest : TOFDSUserControl
    {
        /// <summary>
        /// Container created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The one child control that ClearLayout keeps; all other children are created per digest
        /// and are removed there.
        /// </summary>
        private GridUsingFlow gridActuals;

        /// <summary>
        /// Write-only: true adds the Right anchor so the grid also stretches with the control's
        /// width, false removes it so the grid keeps its width; the other anchor flags are left as
        /// they are.
        /// </summary>
        public bool GridFill
        {
            set
            {
                if(value)
                {
                    gridActuals.Anchor |= AnchorStyles.Right;
                }
                else
                {
                    gridActuals.Anchor &= ~AnchorStyles.Right;
                }
            }
        }
        
        // group of specific instrument digests
        private List<IStatusDigest> m_allDigests = new List<IStatusDigest>();
        
        // Specify whether to include visible items only or all items
        public bool ShowAll;
        
        /// <summary>
        /// Keys for the localized texts of the Show all, Hide all and Cancel menu entries.
        /// </summary>
        enum MsgIds
        {
            ShowAll,
            HideAll,
            Cancel
        }
        
        /// <summary>
        /// Order must match the grid columns, because InitGrid turns these names into the header
        /// strings.
        /// </summary>
        enum ActualsHeaders
        {
            Title,
            Actual,
            SetPoint
        }
        
        /// <summary>
        /// Only builds the grid; digests are attached later through AddDigest.
        /// </summary>
        public StatusDigest()
            : base(null)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches every digest and removes every control except the grid, leaving the panel as
        /// InitializeComponent built it.
        /// </summary>
        public void ClearLayout()
        {
            lock(m_allDigests)
            {
                for(int idx = 0; idx < m_allDigests.Count; ++idx)
                {
                    // Unsubscribes before Close so that any update the digest raises while closing
                    // no longer reaches this control.
                    m_allDigests[idx].StatusUpdate -= OnDigestStatusUpdate;
                    m_allDigests[idx].Close();
                }
                
                m_allDigests.Clear();
                
                // Controls are collected first and removed afterwards because removing them inside
                // the foreach would change the Controls collection while it is being enumerated.
                List<System.Windows.Forms.Control> digestControls = new List<Control>();
                
                // Only remove controls that were dynamically created, so that the GUI can work 
                // in the forms designer. Do not include the actuals grid.
                foreach(System.Windows.Forms.Control control in Controls)
                {
                    if(control != gridActuals)
                    {
                        digestControls.Add(control);
                    }
                }
                
                foreach(System.Windows.Forms.Control control in digestControls)
                {
                    Controls.Remove(control);
                    control.Dispose();
                }
            }
        }
        
        /// <summary>
        /// A digest already in the list is not subscribed or given controls a second time, but the
        /// grid is still rebuilt either way.
        /// </summary>
        public void AddDigest(IStatusDigest isd)
        {
            lock(m_allDigests)
            {
                if(!m_allDigests.Contains(isd))
                {
                    // From now on each status update from this digest is handled by
                    // OnDigestStatusUpdate.
                    isd.StatusUpdate += OnDigestStatusUpdate;
                    m_allDigests.Add(isd);

                    // init summaries
                    Label lblSumm1 = new Label();
                    // Every control created here starts at (0,0); ProcessDigestStatusUpdate sets
                    // the real Top of each one, based on its Tag and Name.
                    lblSumm1.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
                    lblSumm1.Font = new Font("Microsoft Sans Serif", 11.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
                    lblSumm1.Location = new Point(0, 0);
                    // The Name strings "lblSumm1", "lblStatus", "lblBool" and "pnlBool" are what
                    // ProcessDigestStatusUpdate matches on, so they must stay in step with that
                    // method.
                    lblSumm1.Name = "lblSumm1";
                    // The summary label takes the grid width minus 100, and the status label below
                    // sits in the right-most 96 pixels, leaving a 4-pixel gap; with the designer
                    // width of 419 that gives 319 and a status label at x = 323.
                    lblSumm1.Size = new Size(gridActuals.Width - 100, 18);
                    // The Tag links each control to its digest; both the update and the layout
                    // code select controls by comparing Tag with a digest.
                    lblSumm1.Tag = isd;
                    lblSumm1.Text = "Idle";
                    lblSumm1.TextAlign = ContentAlignment.BottomLeft;

                    Label lblStatus = new Label();
                    lblStatus.Anchor = AnchorStyles.Top|AnchorStyles.Right;
                    lblStatus.ForeColor = Color.Black;
                    lblStatus.BackColor = Color.FromArgb(unchecked((int)0XFFD8781B));
                    lblStatus.BorderStyle = BorderStyle.Fixed3D;
                    lblStatus.Location = new Point(gridActuals.Width - 96, 0);
                    lblStatus.Name = "lblStatus";
                    lblStatus.Size = new Size(96, 18);
                    lblStatus.Tag = isd;
                    // Placeholder text, shown until the first status update replaces it through
                    // Preferences.UpdateInstrumentStatusControl.
                    lblStatus.Text = "Offline*";
                    lblStatus.TextAlign = ContentAlignment.MiddleCenter;

                    Controls.Add(lblSumm1); Controls.Add(lblStatus);
                    
                    // init items
                    foreach(KeyValuePair<string, bool> kvp in isd.BooleanItems)
                    {
                        // One label and panel pair per boolean item, added in the order of
                        // BooleanItems; the update code indexes BooleanItems in that same control
                        // order, so the two counts have to match.
                        Label lblBool = new Label();
                        lblBool.Anchor = AnchorStyles.Top|AnchorStyles.Left;
                        lblBool.Font = new Font("Microsoft Sans Serif", 11.0f, FontStyle.Bold, GraphicsUnit.Point, 0);
                        lblBool.Location = new Point(0, 0);
                        lblBool.Name = "lblBool";
                        lblBool.Size = new Size(170, 18);
                        lblBool.Tag = isd;
                        lblBool.Text = kvp.Key;
                        lblBool.TextAlign = ContentAlignment.BottomLeft;

                        Panel pnlBool = new Panel();
                        pnlBool.Anchor = AnchorStyles.Top|AnchorStyles.Left;
                        // Placed right after the 170-pixel label, so the icon sits to the right of
                        // its text on the same row once both get the same Top.
                        pnlBool.Location = new Point(170, 0);
                        pnlBool.Name = "pnlBool";
                        pnlBool.Size = new Size(20, 20);
                        pnlBool.Tag = isd;

                        Controls.Add(lblBool); Controls.Add(pnlBool);
                    }
                }
            }
            
            // Called outside the lock because InitGrid takes the same lock itself.
            InitGrid();
        }
        
        /// <summary>
        /// Rebuilds every grid row from scratch from the current digests, so it is called again
        /// after any change to which items are shown.
        /// </summary>
        private void InitGrid()
        {
            // Column templates for the grid: a left-aligned title column and a right-aligned value
            // column at least 80 pixels wide, both 20 pixels high; the set-point column reuses the
            // value template.
            Control[] cols = new Control[] {new Label(), new Label(), new Label()};

            // Title
            ((Label)cols[0]).TextAlign = ContentAlignment.MiddleLeft;
            cols[0].MinimumSize = new Size(0, 20); // row height

            // Actual
            ((Label)cols[1]).TextAlign = ContentAlignment.MiddleRight;
            cols[1].MinimumSize = new Size(80, 20);

            // Setpoint
            cols[2] = cols[1];

            // Replaces the designer's placeholder headers with the localized names from
            // ActualsHeaders.
            gridActuals.Headers = Localization.AllEnumStrings(typeof(ActualsHeaders));
            gridActuals.Cols = cols;

            List<string> allCategories = new List<string>();
            List<string> allItems = new List<string>();

            lock(m_allDigests)
            {
                foreach(IStatusDigest isd in m_allDigests)
                {
                    foreach(string category in isd.Categories)
                    {
                        allItems.AddRange(isd.AllCategoryItems(category));
                        // Categories are kept once each, in the order they are first met across
                        // all digests, which sets the order of the groups in the grid.
                        if(!allCategories.Contains(category))
                        {
                            allCategories.Add(category);
                        }
                    }
                }
                
                // All rows are dropped and added again below, which also drops the row Tags that
                // ProcessDigestStatusUpdate relies on until they are set again.
                gridActuals.ClearRows();
                gridActuals.SuspendLayout();

                bool bLongNames = false;
                string sInstr = string.Empty;
                foreach(string s in allItems)
                {
                    if(s.IndexOf('.') >= 0)
                    {
                        if(string.IsNullOrEmpty(sInstr))
                        {
                            sInstr = s.Substring(0, s.IndexOf('.') + 1);
                        }
                        else
                        {
                            if(!s.StartsWith(sInstr))
                            {
                                bLongNames = true;
                                break;
                            }
                        }
                    }
                }
                bLongNames = false;  // Not using instrument name

                foreach(string category in allCategories)
                {
                    List<StatusDigestEntry> entriesForThisGroup = new List<StatusDigestEntry>();

                    // sort out which of the instruments have these types of items (usually just one)
                    foreach(IStatusDigest isd in m_allDigests)
                    {
                        // The ShowAll flag decides whether hidden items are also listed; a
                        // category with no entries gets no title row at all.
                        entriesForThisGroup.AddRange(isd.CategoryItems(category, ShowAll));
                    }
                    
                    if(entriesForThisGroup.Count > 0)
                    {
                        // Counts how often each unit appears so the title row can show the most
                        // common one; for units mm, mm and V the title becomes "category (mm)".
                        Dictionary<string, int> dUnits = new Dictionary<string, int>();
                        foreach(StatusDigestEntry sde in entriesForThisGroup)
                        {
                            if(!dUnits.ContainsKey(sde.Unit))
                            {
                                dUnits.Add(sde.Unit, 0);
                            }
                            string unit = sde.Unit;
                            dUnits[unit]++;
                        }
                        string mostFrequentUnit = string.Empty;
                        foreach(string unit in dUnits.Keys)
                        {
                            // Strict > keeps the unit found first on a tie, and an empty unit is
                            // replaced by any later non-empty unit, so it only wins when it is the
                            // only one.
                            if(string.IsNullOrEmpty(mostFrequentUnit) || (dUnits[unit] > dUnits[mostFrequentUnit]))
                            {
                                mostFrequentUnit = unit;
                            }
                        }
                        
                        // add title row
                        gridActuals.AddRow("Row" + (gridActuals.RowCount + 1),
                            new object[] {category + ((string.IsNullOrEmpty(mostFrequentUnit)) ? "" : " (" + mostFrequentUnit + ")"), "", ""});

                        // add this instrument's items
                        foreach(StatusDigestEntry sde in entriesForThisGroup)
                        {
                            // Item rows are indented by six spaces under their title row; the
                            // value column shows DisplayValue when it is set and the formatted
                            // Actual otherwise.
                            gridActuals.AddRow("Row" + (gridActuals.RowCount + 1),
                                new object[]
                                {
                                    "      " + (bLongNames ? (sde.Instrument + ".") : "") + sde.DisplayName,
                                    (!string.IsNullOrEmpty(sde.DisplayValue) ? sde.DisplayValue : FormatDigestValue(sde.Actual)),
                                    FormatDigestValue(sde.SetPoint)
                                });
                            // This instrument.name key is how ProcessDigestStatusUpdate later
                            // finds the row to refresh; title and spacer rows get no Tag and are
                            // skipped there.
                            gridActuals.Row(gridActuals.RowCount - 1).Tag = sde.Instrument + "." + sde.Name;
                        }
                    }
                }
                // dummy row for spacing
                gridActuals.AddRow("Row" + (gridActuals.RowCount + 1), new object[] {"", "", ""});
                // Paired with the SuspendLayout above so the grid is laid out once, after all rows
                // are added.
                gridActuals.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Turns a reading into grid text: double.MinValue or NaN becomes "---", and any other
        /// value is given up to five decimals with trailing zeros dropped, so 12.5 gives "12.5",
        /// 3.0 gives "3" and 1.234567 gives "1.23457".
        /// </summary>
        private string FormatDigestValue(double d)
        {
            string sValue;

            if (d == double.MinValue || double.IsNaN(d))
            {
                sValue = "---";
            }
            else if (d == double.MinValue)
            {
                sValue = "Off";
            }
            else if (d == double.MinValue)
            {
                sValue = "On";
            }
            else
            {
                sValue = d.ToString("0.#####");
            }

            return sValue;
        }

        /// <summary>
        /// Builds and shows a menu for choosing which items are listed, nested as category, then
        /// instrument group, then item; it does nothing while ShowAll is set.
        /// </summary>
        private void OnGridMouseClick(Object sender, MouseEventArgs e)
        {
            try
            {
                if(!ShowAll)
                {
                    ContextMenuStrip cms = new ContextMenuStrip();
                    
                    // category -> instrument -> list of (item, (digest, shown))
                    Dictionary<string, Dictionary<string, List<KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>>>> trees = 
                        new Dictionary<string, Dictionary<string, List<KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>>>>();
                    // Group name is the text before the first '.' of an item name, or empty when
                    // the name has no '.'.
                    string instrGroupName;
                    
                    lock(m_allDigests)
                    {
                        foreach(IStatusDigest isd in m_allDigests)
                        {
                            foreach(string category in isd.Categories)
                            {
                                if(!trees.ContainsKey(category))
                                {
                                    trees.Add(category, new Dictionary<string, List<KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>>>());
                                }
                                
                                // Passing false asks only for the items now shown; their
                                // UntranslatedInstrument.Name keys are compared with the names
                                // from AllCategoryItems to decide each menu entry's check mark.
                                List<StatusDigestEntry> isdItems = isd.CategoryItems(category, false);
                                List<string> allItemNames = isd.AllCategoryItems(category);
                                List<string> ticked = new List<string>();
                                foreach(StatusDigestEntry sde in isdItems)
                                {
                                    ticked.Add(sde.UntranslatedInstrument + "." + sde.Name);
                                }
                                
                                foreach(string item in allItemNames)
                                {
                                    instrGroupName = string.Empty;
                                    if(item.Contains("."))
                                    {
                                        instrGroupName = item.Substring(0, item.IndexOf('.'));
                                    }
                                    if(!trees[category].ContainsKey(instrGroupName))
                                    {
                                        trees[category].Add(instrGroupName, new List<KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>>());
                                    }
                                    if(ticked.Contains(item))
                                    {
                                        trees[category][instrGroupName].Add(
                                            new KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>(item, 
                                            new KeyValuePair<IStatusDigest, bool>(isd, true))
                                        );
                                    }
                                    else
                                    {
                                        trees[category][instrGroupName].Add(
                                            new KeyValuePair<string, KeyValuePair<IStatusDigest, bool>>(item, 
                                            new KeyValuePair<IStatusDigest, bool>(isd, false))
                                        );
                                    }
                                }
                            }
                        }
                    }
                    
                    // Temporary holder for the whole menu; only its items before the first
                    // separator are moved into the context menu further down.
                    ToolStripMenuItem dropDown = new ToolStripMenuItem();
                    
                    foreach(string category in trees.Keys)
                    {
                        ToolStripMenuItem tions = dropDown;  // instruments drop down
                        
                        // A level is only nested when it has more than one entry: with one
                        // category the groups go straight into the holder, and with one group the
                        // items go straight into the category menu.
                        if(trees.Keys.Count > 1)
                        {
                            tions = new ToolStripMenuItem(m_allDigests[0].LocalizeString(category));
                            dropDown.DropDownItems.Add(tions);
                        }
                        foreach(string group in trees[category].Keys)
                        {
                            ToolStripMenuItem tis = tions;  // items drop down
                            
                            if(trees[category].Keys.Count > 1)
                            {
                                tis = new ToolStripMenuItem(m_allDigests[0].LocalizeString(group));
                                tions.DropDownItems.Add(tis);
                            }
                            foreach(KeyValuePair<string, KeyValuePair<IStatusDigest, bool>> kvp in trees[category][group])
                            {
                                // Each item entry carries its full name and its digest in Tag, and
                                // reads back its check mark when clicked.
                                ToolStripMenuItem tsi = new ToolStripMenuItem(kvp.Value.Key.LocalizeString(kvp.Key), null, OnActivateDigestItem);
                                tsi.Checked = kvp.Value.Value;
                                tsi.Tag = new KeyValuePair<string, IStatusDigest>(kvp.Key, kvp.Value.Key);

                                tis.DropDownItems.Add(tsi);
                            }
                            
                            // Every item list ends with a separator and Show all and Hide all
                            // entries; ShowHideAllItems stops at that separator, so these entries
                            // are never treated as items.
                            tis.DropDownItems.Add(new ToolStripSeparator());
                            tis.DropDownItems.Add(Localization.LocalizeString(typeof(StatusDigest), MsgIds.ShowAll), null, OnShowAllDigestItem);
                            tis.DropDownItems.Add(Localization.LocalizeString(typeof(StatusDigest), MsgIds.HideAll), null, OnHideAllDigestItem);
                        }
                        
                        // When a category held only one group, its items and the Show/Hide all
                        // pair were already added to it, so the last entry is Hide all and no
                        // second pair is added; otherwise the category gets its own pair after its
                        // group menus.
                        if((tions.DropDownItems.Count > 0) && 
                            (tions.DropDownItems[tions.DropDownItems.Count - 1].Text != Localization.LocalizeString(typeof(StatusDigest), MsgIds.HideAll)))  // Add the "Show/hide all" buttons
                        {
                            tions.DropDownItems.Add(new ToolStripSeparator());
                            tions.DropDownItems.Add(Localization.LocalizeString(typeof(StatusDigest), MsgIds.ShowAll), null, OnShowAllDigestItem);
                            tions.DropDownItems.Add(Localization.LocalizeString(typeof(StatusDigest), MsgIds.HideAll), null, OnHideAllDigestItem);
                        }
                    }
                    
                    // Moves the holder's entries up to its first separator onto the context menu;
                    // with a single category this leaves out the top-level Show/Hide all pair.
                    // They are collected first so the holder's list is not changed while it is
                    // being enumerated.
                    List<ToolStripMenuItem> toDelete = new List<ToolStripMenuItem>();
                    foreach(ToolStripItem tsi in dropDown.DropDownItems)
                    {
                        if(typeof(ToolStripSeparator).IsInstanceOfType(tsi))
                        {
                            break;
                        }
                        toDelete.Add((ToolStripMenuItem) tsi);
                    }
                    foreach(ToolStripMenuItem tsm in toDelete)
                    {
                        cms.Items.Add(tsm);
                    }
                    
                    // Add cancel option
                    cms.Items.Add(new ToolStripSeparator());
                    // The Cancel entry has no handler; clicking it only closes the menu.
                    cms.Items.Add(Localization.LocalizeString(typeof(StatusDigest), MsgIds.Cancel));
                    
                    // The click point is in grid coordinates and is turned into screen coordinates
                    // for Show.
                    cms.Show(gridActuals.PointToScreen(e.Location));
                }
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Toggles one item: the current check mark is inverted and sent to the digest, then the
        /// grid is rebuilt to add or drop its row.
        /// </summary>
        private void OnActivateDigestItem(Object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsm = (ToolStripMenuItem) sender;
                KeyValuePair<string, IStatusDigest> kvp = (KeyValuePair<string, IStatusDigest>) tsm.Tag;
                IStatusDigest isd = kvp.Value;
                string sChannel = kvp.Key;
                
                bool bCurrentState = tsm.Checked;
                // The full name is split at its first '.' into instrument and item, so "A.B.C"
                // gives "A" and "B.C"; a name with no '.' makes Substring throw, and the catch
                // below traces it.
                isd.ActivateItem(sChannel.Substring(0, sChannel.IndexOf('.')), sChannel.Substring(sChannel.IndexOf('.') + 1), !bCurrentState);
                InitGrid();
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnShowAllDigestItem(Object sender, EventArgs e)
        {
            try
            {
                // The sender's owner is the submenu that holds this Show all entry, so only the
                // items of that category or group change.
                ShowHideAllItems((ToolStripMenuItem)((ToolStripMenuItem)sender).OwnerItem, true);
                InitGrid();
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnHideAllDigestItem(Object sender, EventArgs e)
        {
            try
            {
                ShowHideAllItems((ToolStripMenuItem)((ToolStripMenuItem)sender).OwnerItem, false);
                InitGrid();
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        
        /// <summary>
        /// Walks a submenu tree depth first with an explicit stack and sets every item leaf to the
        /// requested state, calling ActivateItem only for leaves whose check mark differs from it.
        /// </summary>
        private void ShowHideAllItems(ToolStripMenuItem tsm, bool bMode)
        {
            Stack<ToolStripMenuItem> items = new Stack<ToolStripMenuItem>();
            items.Push(tsm);

            while(items.Count > 0)
            {
                tsm = items.Pop();
                
                if(tsm.DropDownItems.Count > 0)
                {
                    foreach(ToolStripItem tsi in tsm.DropDownItems)
                    {
                        // Within each level, only the entries before the first separator are
                        // pushed, which leaves out that level's own Show/Hide all entries.
                        if(typeof(ToolStripSeparator).IsInstanceOfType(tsi))
                        {
                            break;
                        }
                        items.Push((ToolStripMenuItem) tsi);
                    }
                }
                else if(typeof(KeyValuePair<string, IStatusDigest>).IsInstanceOfType(tsm.Tag))
                {
                    KeyValuePair<string, IStatusDigest> kvp = (KeyValuePair<string, IStatusDigest>) tsm.Tag;
                    IStatusDigest isd = kvp.Value;
                    string sChannel = kvp.Key;
                
                    if((bMode && !tsm.Checked) || (!bMode && tsm.Checked))
                    {
                        isd.ActivateItem(sChannel.Substring(0, sChannel.IndexOf('.')), sChannel.Substring(sChannel.IndexOf('.') + 1), bMode);
                    }
                }
            }
        }
        
        /// <summary>
        /// Example: commands [A(x1), B(y), A(x2)] become A(x2) and B(y), because walking from the
        /// end means the first entry seen for each delegate is its latest one.
        /// </summary>
        protected override KeyValuePair<Delegate, object[]>[] CombineCmds(KeyValuePair<Delegate, object[]>[] _cmds)
        {
            // reduces multiple event sending from timer (status update and idle update events)
            // step 1: keep only the latest command for each delegate
            Dictionary<Delegate, Object[]> _dict = new Dictionary<Delegate,object[]>();
            for(int idx = _cmds.Length - 1; idx >= 0; --idx)
            {
                if(!_dict.ContainsKey(_cmds[idx].Key))
                {
                    _dict.Add(_cmds[idx].Key, _cmds[idx].Value);
                }
            }
            // step 2 convert the dictionary into an array
            return _dict.ToArray();
        }
        
         
        /// <summary>
        /// Only passes the sender and arguments to ProcessDigestStatusUpdate through PostInvoke and
        /// does no control work itself.
        /// </summary>
        private void OnDigestStatusUpdate(Object sender, EventArgs e)
        {
            try
            {
                // Get off the timer thread
                PostInvoke(new EventHandler(ProcessDigestStatusUpdate), new object[] { sender, e });
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Refreshes the rows and labels of the one digest that raised the update, then stacks
        /// every digest's controls in list order and puts the grid below them.
        /// </summary>
        private void ProcessDigestStatusUpdate(Object sender, EventArgs e)
        {
            try
            {
                // Any other sender is ignored.
                if(sender is IStatusDigest)
                {
                    int bottomAll = 0;
                    List<Control> allSummControls = new List<Control>();

                    try
                    {
                        gridActuals.SuspendLayout();
                        
                        IStatusDigest isd = (IStatusDigest) sender;
                        Dictionary<string, StatusDigestEntry> sdes = new Dictionary<string, StatusDigestEntry>();
                        foreach(string category in isd.Categories)
                        {
                            foreach(StatusDigestEntry sde in isd.CategoryItems(category, ShowAll))
                            {
                                // Keys are built the same way as the row Tags in InitGrid; if two
                                // entries give the same key, Add throws and the outer catch traces
                                // it, so nothing after this point runs for that update.
                                sdes.Add(sde.Instrument + "." + sde.Name, sde);
                            }
                        }
                        
                        // Only value cells change here; the title text is kept, so rows for items
                        // that are newly shown or hidden only appear after InitGrid runs.
                        for(int idx = 0; idx < gridActuals.RowCount; ++idx)
                        {
                            if(gridActuals.Row(idx).Tag != null)
                            {
                                string sTitle = gridActuals.Row(idx).Tag.ToString();
                                if(sdes.ContainsKey(sTitle))
                                {
                                    gridActuals.Row(idx).Values = new object[] 
                                        { 
                                            gridActuals.Row(idx).Values[0],
                                            (!string.IsNullOrEmpty(sdes[sTitle].DisplayValue) ? sdes[sTitle].DisplayValue : FormatDigestValue(sdes[sTitle].Actual)),
                                            FormatDigestValue(sdes[sTitle].SetPoint)
                                        };
                                }
                            }
                        }
                        
                        List<string> summString = isd.SummaryString;
                        DPAStatus statusCode = isd.StatusCode;
                        List<KeyValuePair<string, bool>> boolItems = isd.BooleanItems;
                        
                        // make the layout of the text and change label colours based on status code
                        int labelPos = 0;
                        // labelPos and panelPos walk BooleanItems separately for labels and
                        // panels, which works because AddDigest created them in matching order.
                        int panelPos = 0;
                        int offsetCatTree = 0; // categories and items don't need to be treated as equals here
                        // The outer loop fixes the vertical order of the digest blocks; the update
                        // itself only applies when digester is the sender, so each control is
                        // updated once.
                        foreach(IStatusDigest digester in m_allDigests)
                        {
                            foreach(Control ctl in Controls)
                            {
                                if(ctl.Tag == isd && digester == isd)
                                {
                                    if(ctl.Name == "lblSumm1")
                                    {
                                        if(summString.Count > 0)
                                        {
                                            // The text is measured at the label's width minus its
                                            // margins and 12 pixels; for a measured height h the
                                            // label gets h + 4 + ceil(h / 17), so h = 36 gives 43.
                                            int iWidth = ctl.Width - (ctl.Margin.Left + ctl.Margin.Right + 12);
                                            string s = summString[0].Trim();
                                            using(System.Drawing.Graphics g = ctl.CreateGraphics()) 
                                            {
                                                int h = (int) g.MeasureString(s, ctl.Font, iWidth).Height;
                                                ctl.Height = h + 4 + (int) System.Math.Ceiling((double) h / 17d);
                                            }
                                            
                                            ctl.Text = summString[0];
                                        }
                                        else
                                        {
                                            ctl.Text = string.Empty;
                                        }
                                    }
                                    else if(ctl.Name == "lblStatus")
                                    {
                                        // Text and colours of the status label come from
                                        // Preferences, based on the status code and the instrument
                                        // category.
                                        Preferences.UpdateInstrumentStatusControl(ctl, statusCode, isd.InstrumentCategory);
                                    }
                                    else if(ctl.Name == "lblBool")
                                    {
                                        ctl.Text = boolItems[labelPos++].Key;
                                    }
                                    else if(ctl.Name == "pnlBool")
                                    {
                                        // The old image is kept so it can be disposed after the
                                        // swap, but only when it is not the same object as the new
                                        // image now being shown.
                                        Image tmpImg = ctl.BackgroundImage;
                                        Image tp = boolItems[panelPos++].Value ? Resources.StatusDigestOK : Resources.StatusDigestNotOK;
                                        if(typeof(Bitmap).IsInstanceOfType(tp))
                                        {
                                            ((Bitmap) tp).MakeTransparent(Color.Magenta);
                                        }
                                        ctl.BackgroundImage = tp;
                                        if(tmpImg != null && tmpImg != ctl.BackgroundImage)
                                        {
                                            tmpImg.Dispose();
                                        }
                                    }
                                }

                                // Shift this digest's items down below the previous ones
                                if(ctl.Tag == digester)
                                {
                                    // Each boolean label starts a new row below everything placed
                                    // so far, and its panel, which follows it in Controls, takes
                                    // the same Top; the summary and status labels share the first
                                    // row of the block.
                                    if(ctl.Name == "lblBool") 
                                    {
                                        offsetCatTree = bottomAll;  // as in more than one line in summary
                                    }
                                    // bottomAll tracks the lowest bottom plus 3 pixels: with a
                                    // 22-pixel summary at 0 it is 25, a boolean label at 25 makes
                                    // it 46, and its 20-pixel panel at 25 makes it 48, where the
                                    // next row starts.
                                    ctl.Top = offsetCatTree;
                                    if(ctl.Bottom + 3 > bottomAll)
                                    {
                                        bottomAll = ctl.Bottom + 3;
                                    }
                                }
                                if(!allSummControls.Contains(ctl) && ctl.Name == "lblSumm1")
                                {
                                    allSummControls.Add(ctl);
                                }
                            }
                            
                            // The next digest's block starts below all of this digest's controls.
                            offsetCatTree = bottomAll;
                        }
                    }
                    finally
                    {
                        // Runs even if the update throws, so the grid is never left with layout
                        // suspended.
                        gridActuals.ResumeLayout(false);
                        gridActuals.RefreshGrid();
                    }
                    
                    // The grid sits under the stacked labels and takes the rest of the control's
                    // height.
                    gridActuals.Top = bottomAll;
                    gridActuals.Height = this.Height - gridActuals.Top;
                    
                    // summaries may be multiline
                    foreach(Control ctl in allSummControls)
                    {
                        // must do this to avoid phantoms
                        ctl.Refresh();
                    }
                }
            }
            catch(Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        
        /// <summary>
        /// ClearLayout runs whether or not disposing is true, so the digests are unsubscribed and
        /// closed and the run-time controls removed before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            
            ClearLayout();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup of the grid: anchored top, bottom and left, with placeholder
        /// headers that InitGrid replaces and its click event wired to OnGridMouseClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridActuals = new GridUsingFlow();
            this.SuspendLayout();
            // 
            // gridActuals
            // 
            this.gridActuals.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.gridActuals.BackColor = SystemColors.Window;
            this.gridActuals.BorderStyle = BorderStyle.FixedSingle;
            this.gridActuals.FillCol = 0;
            this.gridActuals.HeaderAlign = new ContentAlignment[] { ContentAlignment.MiddleLeft, ContentAlignment.MiddleRight, ContentAlignment.MiddleRight };
            this.gridActuals.HeaderFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.gridActuals.Headers = new string[] { "Title*", "Actual*", "Setpoint*" };
            this.gridActuals.Location = new Point(0, 0);
            this.gridActuals.LockEnabled = false;
            this.gridActuals.Margin = new Padding(0);
            this.gridActuals.Name = "gridActuals";
            this.gridActuals.ReadOnly = false;
            this.gridActuals.Size = new Size(419, 480);
            this.gridActuals.TabIndex = 0;
            this.gridActuals.GridMouseClick += new MouseEventHandler(this.OnGridMouseClick);
            // 
            // StatusDigest
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Size = new Size(419, 480);
            this.Controls.Add(this.gridActuals);
            this.ResumeLayout();
        }
    }
}
