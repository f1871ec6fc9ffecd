/*
 * Shows a single-select list of items as a column of button-style check boxes, reusing a fixed
 * pool of buttons named "Button0", "Button1" and so on, one per row that fits the height, while
 * the scroll bar offset decides which items they show. OnSizeChanged builds or trims the pool and
 * decides whether the scroll bar is shown, then calls FillItems. FillItems copies the items from
 * the top offset onward into the buttons and calls OnSizeChanged back when the scroll bar state no
 * longer fits the item count. The selected and focused items are held as key/value pairs, and
 * clicks, focus changes, mouse and drag events on the buttons update them or are passed to
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class ButtonList : UserControl
    {
        /// <summary>
        /// Each row takes ButtonHeight plus ButtonPadding, so 33 pixels, and every size and hit
        /// calculation below uses that step.
        /// </summary>
        private static int ButtonHeight = 30;
        private static int ButtonPadding = 3;

        /// <summary>
        /// Raised with the selected item's value as the sender, not the button or this control.
        /// </summary>
        public event EventHandler ItemCheckedChanged;
        public event MouseEventHandler ItemMouseDown;
        public event MouseEventHandler ItemMouseMove;

        /// <summary>
        /// ItemDragOver and ItemDragEnter pass the item value under the pointer as the sender, but
        /// ItemDragDrop, ItemMouseDown and ItemMouseMove pass the button itself.
        /// </summary>
        public event DragEventHandler ItemDragOver;
        public event DragEventHandler ItemDragEnter;
        public event DragEventHandler ItemDragDrop;

        /// <summary>
        /// Caption/value pairs in display order; the Items setter and the AddItem methods keep the
        /// scroll bar Maximum equal to this list's count.
        /// </summary>
        private List<KeyValuePair<string, object>> m_arrItems;
        /// <summary>
        /// Keyed by button slot, counted from the top of the visible rows, not by item index, so an
        /// image stays with its row when the list scrolls.
        /// </summary>
        private Dictionary<int, KeyValuePair<ImageList, string>> m_mapImages;
        /// <summary>
        /// Holds ("", null) when nothing is selected; FillItems resets it to that whenever no
        /// visible button matches it.
        /// </summary>
        private KeyValuePair<string, object> m_objSelected;
        /// <summary>
        /// Caption and value of the button with keyboard focus, so FillItems can give focus back to
        /// that item's button after the rows are refilled.
        /// </summary>
        private KeyValuePair<string, object> m_objFocus;

        /// <summary>
        /// Index of the item shown in Button0; it follows the scroll bar Value.
        /// </summary>
        private int m_iTopItem = 0;
        private ContextMenuStrip m_cmsItemMenu;

        public ButtonList()
        {
            this.m_arrItems = new List<KeyValuePair<string, object>>();
            this.m_mapImages = new Dictionary<int, KeyValuePair<ImageList, string>>();

            this.InitializeComponent();
            // One scroll step moves the list by one item.
            this.vScrollBar.SmallChange = 1;
        }

        /// <summary>
        /// Setting replaces the whole list without the key and value checks that AddItem applies;
        /// getting returns a copy, so changing that array does not change the list.
        /// </summary>
        public KeyValuePair<string, object>[] Items
        {
            set
            {
                this.m_arrItems = new List<KeyValuePair<string, object>>(value);
                if (this.InvokeRequired)
                {
                    // From another thread the scroll limits and the refill are marshalled to the
                    // UI thread, because the scroll bar and buttons must be changed there.
                    this.Invoke(new SetScrollLimitsHandler(this.SetScrollLimits), vScrollBar, this.m_arrItems.Count, vScrollBar.Minimum);
                    this.Invoke(new MethodInvoker(this.FillItems));
                }
                else
                {
                    this.vScrollBar.Maximum = this.m_arrItems.Count;
                    this.FillItems();
                }
            }

            get
            {
                return m_arrItems.ToArray();
            }
        }

        /// <summary>
        /// Matches by reference on the value; if nothing matches, the selection is cleared. Unlike
        /// AutoSelectedItem, this does not raise ItemCheckedChanged.
        /// </summary>
        public object SelectedItem
        {
            set
            {
                this.m_objSelected = new KeyValuePair<string, object>("", null);
                for (int a = 0; a < this.m_arrItems.Count; a++)
                {
                    if (this.m_arrItems[a].Value == value)
                    {
                        this.m_objSelected = this.m_arrItems[a];
                        break;
                    }
                }

                this.FillItems();
            }

            get
            {
                return this.m_objSelected.Value;
            }
        }

        /// <summary>
        /// Matches by caption, using the given object's ToString, and always raises
        /// ItemCheckedChanged afterwards, with a null sender when no caption matched.
        /// </summary>
        public object AutoSelectedItem
        {
            set
            {
                this.m_objSelected = new KeyValuePair<string, object>("", null);
                if (m_arrItems != null 
                    && value != null)
                {
                    //  List Control.
                    for (int a = 0; a < this.m_arrItems.Count; a++)
                    {
                        if (this.m_arrItems[a].Key == value.ToString())
                        {
                            this.m_objSelected = this.m_arrItems[a];
                            break;
                        }
                    }
                }

                if (this.ItemCheckedChanged != null)
                {
                    this.ItemCheckedChanged(this.m_objSelected.Value, null);
                }

                this.FillItems();
            }

            get
            {
                return this.m_objSelected.Value;
            }
        }

        /// <summary>
        /// Empty when the selection was cleared; null before anything has been selected, since the
        /// default pair holds null.
        /// </summary>
        public string SelectedItemCaption
        {
            get
            {
                return this.m_objSelected.Key;
            }
        }

        /// <summary>
        /// The menu is attached to every button that shows an item and detached from the empty ones
        /// during the refill.
        /// </summary>
        public ContextMenuStrip ItemContextMenu
        {
            set
            {
                this.m_cmsItemMenu = value;
                this.FillItems();
            }
        }

        /// <summary>
        /// Returns null when the list is empty.
        /// </summary>
        public object FirstVisibleItem
        {
            get
            {
                object oVal = null;

                if (this.m_arrItems.Count > 0)
                {
                    oVal = this.m_arrItems[this.m_iTopItem].Value;
                }

                return oVal;
            }
        }

        /// <summary>
        /// Maps a point in client coordinates to the item whose row starts below it, or null past
        /// the end. With no scrolling, y = 40 lies in the second row (36 to 66): (40 - 3) / 33 =
        /// 1.12, rounded up to 2, so the third item is returned.
        /// </summary>
        public object ItemAfter(Point pt)
        {
            object oVal = null;

            int iItem = (int)Math.Ceiling((double)(pt.Y - ButtonPadding) / (double)(ButtonHeight + ButtonPadding)) + this.m_iTopItem;
            // Only a negative final index is clamped; a point above the control while scrolled can
            // still map to an item above the top one.
            if (iItem < 0)
            {
                iItem = 0;
            }

            if (iItem < this.m_arrItems.Count)
            {
                oVal = this.m_arrItems[iItem].Value;
            }

            return oVal;
        }

        /// <summary>
        /// Pairs with an empty caption or a null value are dropped silently.
        /// </summary>
        public void AddItem(KeyValuePair<string, object> objNew)
        {
            if (!string.IsNullOrEmpty(objNew.Key) 
                && objNew.Value != null)
            {
                this.m_arrItems.Add(objNew);
                this.vScrollBar.Maximum = this.m_arrItems.Count;
                this.FillItems();
            }
        }

        public void AddItem(int iIndex, KeyValuePair<string, object> objNew)
        {
            if (!string.IsNullOrEmpty(objNew.Key)
                && objNew.Value != null)
            {
                // List.Insert throws when iIndex is negative or greater than the count.
                this.m_arrItems.Insert(iIndex, objNew);
                this.vScrollBar.Maximum = this.m_arrItems.Count;
                this.FillItems();
            }
        }

        /// <summary>
        /// Removes every entry whose value is the same reference, not only the first.
        /// </summary>
        public void RemoveItem(object objValue)
        {
            for (int a = 0; a < this.m_arrItems.Count; a++)
            {
                if (this.m_arrItems[a].Value == objValue)
                {
                    this.m_arrItems.RemoveAt(a);
                    // Steps back so the entry that moved into this index is checked too.
                    a--;
                }
            }

            this.vScrollBar.Maximum = this.m_arrItems.Count;
            this.FillItems();
        }

        /// <summary>
        /// A null image list removes the slot's image; otherwise the slot gets the given list and
        /// key, replacing any earlier setting.
        /// </summary>
        public void SetItemImage(int iIndex, ImageList imgList,string sKey)
        {
            if (imgList == null)
            {
                if (this.m_mapImages.ContainsKey(iIndex))
                {
                    this.m_mapImages.Remove(iIndex);
                }
            }
            else
            {
                if (!this.m_mapImages.ContainsKey(iIndex))
                {
                    this.m_mapImages.Add(iIndex, new KeyValuePair<ImageList, string>(imgList,sKey));
                }
                else
                {
                    this.m_mapImages[iIndex] = new KeyValuePair<ImageList, string>(imgList,sKey);
                }
            }

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.FillItems));
            }
            else
            {
                this.FillItems();
            }
        }

        private delegate void SetScrollLimitsHandler(Control ctrl, int iMax, int iMin);
        /// <summary>
        /// Used through Invoke by the Items setter so the scroll bar limits are set on the UI
        /// thread.
        /// </summary>
        private void SetScrollLimits(Control ctrl, int iMax, int iMin)
        {
            ((ScrollBar)ctrl).Maximum = iMax;
            ((ScrollBar)ctrl).Minimum = iMin;
        }

        /// <summary>
        /// Puts the tag on the item and, recursively, on every item in its drop-down menus.
        /// </summary>
        private void SetToolStripItemTag(ToolStripItem tsi,object tag)
        {
            tsi.Tag = tag;
            if (typeof(ToolStripMenuItem).IsInstanceOfType(tsi))
            {
                foreach (ToolStripItem tsiChild in ((ToolStripMenuItem)tsi).DropDownItems)
                {
                    this.SetToolStripItemTag(tsiChild, tag);
                }
            }
        }
 
        /// <summary>
        /// Redraws the buttons from the items, the top offset, the selection, the focus record and
        /// the slot images.
        /// </summary>
        private void FillItems()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.FillItems));
                return;
            }

            // Clamps the top so the last item stays in view. With 10 items and 5 slots, Maximum 10
            // and LargeChange 5 give a top of at most 6, so items 6 to 9 fill the first four slots
            // and the fifth, partly cut off, stays empty.
            int iMaxTop = Math.Max(0, this.vScrollBar.Maximum - this.vScrollBar.LargeChange + 1);
            if (this.m_iTopItem > iMaxTop)
            {
                this.m_iTopItem = iMaxTop;
                this.vScrollBar.Value = iMaxTop;
            }

            // If the scroll bar is shown while all rows fit, or hidden while they don't, the
            // layout is rebuilt first; OnSizeChanged calls FillItems again once it has done so.
            if (this.Visible &&
                this.Height > 0 &&
                (vScrollBar.Visible && m_arrItems.Count * (ButtonHeight + ButtonPadding) <= this.Height
                || !vScrollBar.Visible && m_arrItems.Count * (ButtonHeight + ButtonPadding) > this.Height))
            {
                this.OnSizeChanged(this, new EventArgs());
                return;
            }

            int iNum = 0;
            string strName = "Button" + iNum.ToString();
            bool bFocusFound = false;
            bool bValFound = false;

            // Walks the buttons by name until one is missing, which depends on OnSizeChanged
            // keeping the names contiguous from Button0.
            while (this.Controls.ContainsKey(strName))
            {
                if (this.m_iTopItem + iNum < this.m_arrItems.Count)
                {
                    // Both the caption and the value reference must match, so two items with the
                    // same caption are kept apart.
                    if (this.m_objFocus.Key == this.m_arrItems[this.m_iTopItem + iNum].Key 
                        && this.m_objFocus.Value == this.m_arrItems[this.m_iTopItem + iNum].Value)
                    {
                        bFocusFound = true;
                        this.Controls[strName].Select();
                    }

                    ((CheckBox)this.Controls[strName]).Checked = this.m_objSelected.Key == this.m_arrItems[this.m_iTopItem + iNum].Key &&
                        this.m_objSelected.Value == this.m_arrItems[this.m_iTopItem + iNum].Value;
                    if (((CheckBox)this.Controls[strName]).Checked)
                    {
                        bValFound = true;
                    }
                    this.Controls[strName].Text = this.m_arrItems[this.m_iTopItem + iNum].Key;
                    this.Controls[strName].Tag = this.m_arrItems[this.m_iTopItem + iNum].Value;
                    this.Controls[strName].Visible = true;
                    this.Controls[strName].ContextMenuStrip = this.m_cmsItemMenu;

                    // The image lookup uses the slot number, not the item index.
                    if (m_mapImages.ContainsKey(iNum))
                    {
                        ((CheckBox)this.Controls[strName]).ImageList = this.m_mapImages[iNum].Key;
                        ((CheckBox)this.Controls[strName]).ImageKey = this.m_mapImages[iNum].Value;
                    }
                    else
                    {
                        ((CheckBox)this.Controls[strName]).ImageList = null;
                        ((CheckBox)this.Controls[strName]).ImageKey = "";
                    }
                }
                else
                {
                    // Slots past the last item are hidden and cleared so stale tags don't reach
                    // the event handlers.
                    this.Controls[strName].Tag = null;
                    ((CheckBox)this.Controls[strName]).Checked = false;
                    this.Controls[strName].Visible = false;
                    this.Controls[strName].ContextMenuStrip = null;
                }

                iNum++;
                strName = "Button" + iNum.ToString();
            }

            // Scrolling the selected item out of view therefore clears the selection.
            if (!bValFound)
            {
                this.m_objSelected = new KeyValuePair<string, object>("", null);
            }

            // If the focused item has scrolled out of view, focus moves to the scroll bar, so the
            // control keeps the keyboard and no button is left focused with a different item.
            if (!bFocusFound && this.ContainsFocus)
            {
                this.vScrollBar.Select();
            }
        }

        /// <summary>
        /// Exceptions from creating the handle are reported through Tracer instead of being
        /// rethrown.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                base.OnHandleCreated(e);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex, true, false);
            }
        }

        /// <summary>
        /// Works out how many rows fit, removes buttons beyond that, creates any missing ones,
        /// sizes them and shows or hides the scroll bar.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Counts a partly visible last row too: a height of 150 gives 1 + 147 / 33 = 5
                // slots, the fifth starting at y = 135. Integer division truncates toward zero, so
                // a height of 0 still gives 1.
                int iMax = 1 + (this.Height - ButtonPadding) / (ButtonHeight + ButtonPadding);
                if (iMax < 0)
                {
                    return;
                }

                // Remove extra controls.
                for (int a = 0; a < this.Controls.Count; a++)
                {
                    // The slot number is read from the name after the six-letter "Button" prefix;
                    // the scroll bar is skipped because it is not a CheckBox.
                    if (typeof(CheckBox).IsInstanceOfType(this.Controls[a]) 
                        && System.Convert.ToInt32(this.Controls[a].Name.Substring(6)) >= iMax)
                    {
                        this.Controls.RemoveAt(a);
                        a--;
                    }
                }

                // LargeChange equal to the slot count makes a page step scroll by one screen and
                // sets the top limit used in FillItems.
                this.vScrollBar.LargeChange = iMax;

                // Show or hide the scroll bar.
                int iWidth = this.Width - ButtonPadding * 2;
                // This assigns Visible and tests it in one step: 5 items need 165 pixels, so a
                // 150-pixel control shows the bar and narrows the buttons by its width.
                if (this.vScrollBar.Visible = this.m_arrItems.Count * (ButtonHeight + ButtonPadding) > this.Height)
                {
                    iWidth -= this.vScrollBar.Width;
                }
                else
                {
                    // With every item fitting, the list is scrolled back to the first item.
                    this.m_iTopItem = 0;
                    this.vScrollBar.Value = 0;
                }

                for (int a = 0; a < iMax; a++)
                {
                    if(!this.Controls.ContainsKey("Button" + a.ToString()))
                    {
                        CheckBox btn = new CheckBox();
                        try
                        {
                            // Any exception from enabling drop is ignored so the button is still
                            // created.
                            btn.AllowDrop = true;
                        } catch(Exception)
                        {
                        }
                        btn.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                        btn.Appearance = Appearance.Button;
                        // Clicking does not toggle the check box by itself; OnButtonClick sets the
                        // checked state, so a click can't uncheck the selected button.
                        btn.AutoCheck = false;
                        btn.AutoEllipsis = true;
                        btn.AutoSize = false;
                        btn.BackColor = Color.Transparent;
                        btn.ImageAlign = ContentAlignment.MiddleLeft;
                        // Row a starts at a * 33 + 3, the same step that ItemAfter reverses.
                        btn.Location = new Point(ButtonPadding, a * (ButtonHeight + ButtonPadding) + ButtonPadding);
                        btn.Name = "Button" + a.ToString();
                        btn.Size = new Size(iWidth, ButtonHeight);
                        btn.TextAlign = ContentAlignment.MiddleCenter;
                        btn.TextImageRelation = TextImageRelation.Overlay;

                        btn.Click += new EventHandler(this.OnButtonClick);
                        btn.GotFocus += new EventHandler(this.OnButtonGotFocus);
                        btn.LostFocus += new EventHandler(this.OnButtonLostFocus);

                        btn.MouseDown += new MouseEventHandler(this.OnItemMouseDown);
                        btn.MouseMove += new MouseEventHandler(this.OnItemMouseMove);
                        btn.DragOver += new DragEventHandler(this.OnItemDragOver);
                        btn.DragEnter += new DragEventHandler(this.OnItemDragEnter);
                        btn.DragDrop += new DragEventHandler(this.OnItemDragDrop);

                        this.Controls.Add(btn);
                    }
                    else
                    {
                        // Existing buttons are only resized, since the scroll bar width may have
                        // come or gone.
                        this.Controls["Button" + a.ToString()].Size = new Size(iWidth,ButtonHeight);
                    }
                }

                this.FillItems();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Handlers for events forwarded from the buttons catch and report their own exceptions, so
        /// an error in a subscriber never reaches the button's event source.
        /// </summary>
        private void OnItemDragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (this.ItemDragOver != null)
                {
                    this.ItemDragOver(((Control)sender).Tag, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnItemDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                if (this.ItemDragEnter != null)
                {
                    this.ItemDragEnter(((Control)sender).Tag, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnItemDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (this.ItemDragDrop != null)
                {
                    this.ItemDragDrop(sender, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnItemMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.ItemMouseDown != null)
                {
                    this.ItemMouseDown(sender, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.ItemMouseMove != null)
                {
                    this.ItemMouseMove(sender, e);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Records the button's current caption and value rather than the button, because FillItems
        /// gives each button a new item when the list scrolls.
        /// </summary>
        private void OnButtonGotFocus(object sender, EventArgs e)
        {
            try
            {
                this.m_objFocus = new KeyValuePair<string, object>(((CheckBox)sender).Text, ((CheckBox)sender).Tag);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Clears the record only if it still names this button's item, so a record already moved
        /// to another item is kept.
        /// </summary>
        private void OnButtonLostFocus(object sender, EventArgs e)
        {
            try
            {
                if (this.m_objFocus.Key == ((CheckBox)sender).Text && this.m_objFocus.Value == ((CheckBox)sender).Tag)
                {
                    this.m_objFocus = new KeyValuePair<string, object>("", null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Makes the clicked button the only checked one and raises ItemCheckedChanged; clicking
        /// the button that is already checked does nothing.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            try
            {
                CheckBox btn = (CheckBox)sender;
                if(!btn.Checked)
                {
                    btn.Checked = !btn.Checked;

                    if (btn.Checked)
                    {
                        this.m_objSelected = new KeyValuePair<string, object>(btn.Text, btn.Tag);

                        // Unchecks every other button, keeping a single selection among the
                        // visible rows.
                        foreach (Control ctrl in this.Controls)
                        {
                            if (ctrl != sender && typeof(CheckBox).IsInstanceOfType(ctrl) && ((CheckBox)ctrl).Checked)
                            {
                                ((CheckBox)ctrl).Checked = false;
                            }
                        }

                        // Fire the checked changed event.
                        if (this.ItemCheckedChanged != null)
                        {
                            this.ItemCheckedChanged(((Control)sender).Tag, e);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Moves the top offset to the scroll bar value and refills the buttons; FillItems then
        /// clamps it to the last full page.
        /// </summary>
        private void OnScroll(object sender, ScrollEventArgs e)
        {
            try
            {
                this.m_iTopItem = this.vScrollBar.Value;
                this.FillItems();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
    }
}
