/*
 * Wraps a TextBox in the lockable host and moves its text unchanged to and from VolatileData at
 * index 1 under Key, applying or recording the lock state on each transfer. Text edits in the
 * inner box are re-raised as this control's own TextChanged event.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
    public class LockableTextBox : LockableUserControl
    {
        public LockableTextBox()
            : base()
        {
            m_ctrl = new TextBox();

            // position may be overridden by sizing
            m_ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            m_ctrl.Location = new Point(0, 0);
            m_ctrl.Name = "";
            m_ctrl.Size = Size;
            m_ctrl.TextChanged += new EventHandler(OnPassTextChanged);

            Controls.Add(m_ctrl);

            AttachEvents(m_ctrl);
        }

        #region Event Handlers
        private void OnPassTextChanged(object sender, EventArgs e)
        {
            try
            {
                // Raises TextChanged on the wrapper itself, so handlers attached to the wrapper
                // see edits made in the inner box.
                OnTextChanged(e);
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }
        #endregion

        #region Public Properties
        public bool ReadOnly
        {
            get { return ((TextBox)m_ctrl).ReadOnly; }
            set { ((TextBox)m_ctrl).ReadOnly = value; }
        }
        public HorizontalAlignment TextAlign
        {
            get { return ((TextBox)m_ctrl).TextAlign; }
            set { ((TextBox)m_ctrl).TextAlign = value; }
        }
        #endregion

        #region Public Methods
        public override void TransferValueFrom(VolatileData objVData)
        {
            // ApplyLock runs first so the icon reflects the stored lock flag; string.Empty is the
            // default passed for the text.
            ApplyLock(objVData);
            ((TextBox)m_ctrl).Text = objVData.GetConfigValue(Key, string.Empty, 1);
        }

        /// <summary>
        /// Sets VD according to data in the control
        /// </summary>
        /// <returns>false if failed validation</returns>
        public override bool TransferValueTo(VolatileData objVData)
        {
            UpdateLock(objVData);
            // Returns true only when SetConfigValue returns null or empty; the lock flag is stored
            // first.
            return (string.IsNullOrEmpty(objVData.SetConfigValue(Key, ((TextBox)m_ctrl).Text, 1)));
        }

        public void SelectAll()
        {
            ((TextBox)m_ctrl).SelectAll();
        }
        #endregion
    }
}
