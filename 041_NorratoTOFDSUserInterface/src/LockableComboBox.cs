/*
 * Wraps a single ComboBox in the lockable host, re-raising its selection and drop-down-closed
 * events with the wrapper as sender and exposing its items and selection. Values move between the
 * box and VolatileData as integers: TransferValueFrom parses the stored value and selects the item
 * whose Value matches, and TransferValueTo writes the selected item's Value back under the same
 * Key at index 1. Both transfers call into the base lock handling first, so the lock icon and the
 * stored lock flag stay in step with the data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface
{
    public class LockableComboBox : LockableUserControl
    {
        #region Constructor
        public LockableComboBox()
            : base()
        {
            // Created before Controls.Add and AttachEvents, which both need it; the base Text
            // property also reads through this field.
            m_ctrl = new ComboBox();

            // position may be overridden by sizing
            m_ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            m_ctrl.Location = new Point(0, 0);
            m_ctrl.Name = "";
            m_ctrl.Size = Size;

            ((ComboBox)m_ctrl).SelectedIndexChanged += new EventHandler(OnPassSelectedIndexChanged);
            ((ComboBox)m_ctrl).DropDownClosed += new EventHandler(OnPassDropDownClosed);

            Controls.Add(m_ctrl);

            AttachEvents(m_ctrl);
        }
        #endregion

        #region Public Events

        public event EventHandler SelectedIndexChanged;
        public event EventHandler DropDownClosed;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Subscribers see the wrapper, not the inner ComboBox, as sender; any exception they throw
        /// is traced rather than escaping the UI event.
        /// </summary>
        private void OnPassDropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (DropDownClosed != null)
                    DropDownClosed(this, e);
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }

        private void OnPassSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, e);
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }

        #endregion 

        #region Public Properties

        public bool FormattingEnabled
        {
            get { return ((ComboBox)m_ctrl).FormattingEnabled; }
            set { ((ComboBox)m_ctrl).FormattingEnabled = value; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return ((ComboBox)m_ctrl).DropDownStyle; }
            set { ((ComboBox)m_ctrl).DropDownStyle = value; }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return ((ComboBox)m_ctrl).Items; }
        }

        /// <summary>
        /// Add an ordered list of enum items
        /// </summary>
        public void ItemsFromEnum(Type tValue)
        {
            string[] sItems = Localization.AllEnumStrings(tValue);
            ListItemHolder[] vItems = new ListItemHolder[sItems.Length];
            for (int i = 0; i < sItems.Length; i++)
            {
                // Each item is built from the hash code of the localized name and the enum string
                // itself.
                vItems[i] = new ListItemHolder(Localization.LocalizeEnum(tValue, sItems[i]).GetHashCode(), sItems[i]);
            }
            
            ((ComboBox)m_ctrl).Items.Clear();
            ((ComboBox)m_ctrl).Items.AddRange(vItems);
        }

        public int SelectedIndex
        {
            get { return ((ComboBox)m_ctrl).SelectedIndex; }
            set { ((ComboBox)m_ctrl).SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return ((ComboBox)m_ctrl).SelectedItem; }
            set { ((ComboBox)m_ctrl).SelectedItem = value; }
        }

        #endregion 

        #region Public Methods

        public override void TransferValueFrom(VolatileData objVData)
        {
            ApplyLock(objVData);

            int iVal;

            // Falls back in steps: the stored value at index 1 (the current text is the default),
            // then the box's own text, then 0; for example a stored "abc" with text "7" gives 7.
            if (!int.TryParse(objVData.GetConfigValue(Key, ((ComboBox)m_ctrl).Text, 1), out iVal)
                 && !int.TryParse(((ComboBox)m_ctrl).Text, out iVal))
                iVal = 0;

            // Every item must be a ListItemHolder for this cast to succeed; if no Value equals
            // iVal the current selection is left unchanged.
            foreach (ListItemHolder item in ((ComboBox)m_ctrl).Items)
            {
                if ((int)item.Value == iVal)
                {
                    ((ComboBox)m_ctrl).SelectedItem = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets VD according to data in the control
        /// </summary>
        /// <returns>false if failed validation</returns>
        public override bool TransferValueTo(VolatileData objVData)
        {
            UpdateLock(objVData);
            // Returns true only when SetConfigValue returns null or empty; the selected item's
            // Value is written as text at index 1, the index TransferValueFrom reads.
            return (string.IsNullOrEmpty(objVData.SetConfigValue(Key, 
                ((ListItemHolder)((ComboBox)m_ctrl).SelectedItem).Value.ToString(), 1)));
        }
        #endregion 
    }
}
