/*
 * Base class for controls that host one inner control (m_ctrl, created by the derived class)
 * beside an optional lock icon in a PictureBox at the bottom-right corner. When Lockable is on,
 * the inner control is narrowed by PBWIDTH to make room and the icon shows; clicking it toggles
 * the locked state and raises LockToggled. Derived classes call ApplyLock from TransferValueFrom
 * and UpdateLock from TransferValueTo, so a key listed among VolatileData's variables shows as
 * unlocked and an unlocked control writes its key back as a variable. AttachEvents forwards the
 * inner control's focus, mouse and drag events so they appear to come from this control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface
{
    public class LockableUserControl : UserControl
    {
        #region Protected Fields

        /// <summary>
        /// Size of the lock icon; PBWIDTH is also the strip of width taken from the inner control
        /// while Lockable is on.
        /// </summary>
        protected const int PBWIDTH = 15;
        protected const int PBHEIGHT = 20;

        protected PictureBox m_picLock;
        /// <summary>
        /// Set by each derived constructor; Text, OnResize, OnFormLoad, Lockable and
        /// OnEnabledChanged all dereference it.
        /// </summary>
        protected Control m_ctrl;
        protected bool m_bLockable;
        /// <summary>
        /// Starts locked, and Lockable forces it back to true whenever locking is switched off.
        /// </summary>
        protected bool m_bLocked = true;
        /// <summary>
        /// When true, OnResize leaves the icon and inner control where they are.
        /// </summary>
        protected bool DisableResize = false;
        /// <summary>
        /// When true, changing Lockable only invalidates instead of repainting at once.
        /// </summary>
        public bool DisableRefresh = false;

        #endregion

        #region Constructors

        public LockableUserControl()
        {
            m_picLock = new PictureBox();
            AutoSize = false;
            Controls.Add(m_picLock);

            m_picLock.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_picLock.Image = Properties.Resources.Lock;
            // Placed from the current size and anchored bottom-right, so later resizes keep it in
            // the corner; it stays hidden until Lockable is set.
            m_picLock.Location = new Point(Width - PBWIDTH, Height - PBHEIGHT);
            m_picLock.Size = new Size(PBWIDTH, PBHEIGHT);
            m_picLock.TabStop = false;
            m_picLock.Visible = false;
            m_picLock.MouseClick += new MouseEventHandler(OnLockClick);

            EnabledChanged += new EventHandler(OnEnabledChanged);
            Load += new EventHandler(OnFormLoad);
        }
        #endregion

        #region public fields

        public static Image LockImage { get { return Properties.Resources.Lock; } }
        public static Image UnlockImage { get { return Properties.Resources.Unlock; } }

        #endregion

        #region Public Events
        public event EventHandler LockToggled;      // Lock/unlock chosen
        #endregion


        #region Public Properties

        public virtual string Key { get; set; }

        /// <summary>
        /// Reads and writes the inner control's text, so the wrapper's Text is the value the user
        /// sees.
        /// </summary>
        public override string Text
        {
            get { return m_ctrl.Text; }
            set { m_ctrl.Text = value; }
        }
        #endregion

        #region Public Methods

        public virtual void TransferValueFrom(VolatileData vd)
        {
        }

        /// <summary>
        /// Sets VD according to data in the control
        /// </summary>
        /// <returns>false if failed validation</returns>
        public virtual bool TransferValueTo(VolatileData vd)
        {
            // The base has no data to store, so it reports failure; derived classes override both
            // transfer methods.
            return false;
        }

        public virtual Control[] Children
        {
            get { return new Control[] { m_ctrl }; }
        }

        /// <summary>
        /// Recomputes layout on each resize: the inner control keeps its height and takes the full
        /// width, or the width minus PBWIDTH when lockable, so a 200-wide host gives it 185 and
        /// puts the icon at x 185.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (!DisableResize)
            {
                if (m_bLockable)
                {
                    m_picLock.Location = new Point(Width - PBWIDTH, Height - PBHEIGHT);
                    m_ctrl.Size = new Size(Width - PBWIDTH, m_ctrl.Height);
                }
                else
                {
                    m_ctrl.Size = new Size(Width, m_ctrl.Height);
                }
            }
        }

        /// <summary>
        /// Derived constructors call this once with their inner control; the forwarding handlers
        /// below then raise the wrapper's own events.
        /// </summary>
        protected void AttachEvents(Control ctl)
        {
            ctl.GotFocus += new EventHandler(OnPassGotFocus);
            ctl.LostFocus += new EventHandler(OnPassLostFocus);
            ctl.MouseDown += new MouseEventHandler(OnPassMouseDown);
            ctl.MouseMove += new MouseEventHandler(OnPassMouseMove);
            ctl.MouseUp += new MouseEventHandler(OnPassMouseUp);
            ctl.MouseClick += new MouseEventHandler(OnPassMouseClick);
            ctl.MouseDoubleClick += new MouseEventHandler(OnPassMouseDoubleClick);
            ctl.DoubleClick += new EventHandler(OnPassDoubleClick);
            ctl.DragEnter += new DragEventHandler(OnPassDragEnter);
            ctl.DragOver += new DragEventHandler(OnPassDragOver);
            ctl.DragDrop += new DragEventHandler(OnPassDragDrop);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Applies the same width rule as OnResize once the control loads, without moving the icon.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            try
            {
                if (m_bLockable)
                    m_ctrl.Width = this.Width - PBWIDTH;
                else
                    m_ctrl.Width = this.Width;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnPassGotFocus(object sender, EventArgs e)
        {
            OnGotFocus(e);
        }

        private void OnPassLostFocus(object sender, EventArgs e)
        {
            OnLostFocus(e);
        }

        private void OnPassMouseDown(object sender, MouseEventArgs e)
        {
            // Mouse coordinates are shifted from the inner control's client area to the wrapper's
            // by adding its Left and Top; a click at x 10 in a child whose Left is 0 stays at 10.
            OnMouseDown(new MouseEventArgs(
                e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta));
        }

        private void OnPassMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(new MouseEventArgs(
                e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta));
        }

        private void OnPassMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(new MouseEventArgs(
                e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta));
        }

        private void OnPassMouseClick(object sender, MouseEventArgs e)
        {
            OnMouseClick(new MouseEventArgs(
                e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta));
        }

        private void OnPassMouseDoubleClick(object sender, MouseEventArgs e)
        {
            OnMouseDoubleClick(new MouseEventArgs(
                e.Button, e.Clicks, e.X + ((Control)sender).Left, e.Y + ((Control)sender).Top, e.Delta));
        }

        private void OnPassDoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        private void OnPassDragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(e);
        }

        private void OnPassDragOver(object sender, DragEventArgs e)
        {
            OnDragOver(e);
        }

        private void OnPassDragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Control.Enabled also reflects a disabled parent, so the icon follows the inner
            // control's effective state.
            bool bEnabled = m_ctrl.Enabled;

            // dispose current image
            m_picLock.Image.Dispose();

            // Picks one of four images from the enabled and locked flags; the enabled pair matches
            // what Lock and Unlock set.
            if (bEnabled)
            {
                if (m_bLocked)
                    m_picLock.Image = Properties.Resources.Lock;
                else
                    m_picLock.Image = Properties.Resources.Unlock;
            }
            else
            {
                if (m_bLocked)
                    m_picLock.Image = Properties.Resources.DisableLock;
                else
                    m_picLock.Image = Properties.Resources.DisableUnlock;
            }
        }
        #endregion

        public virtual bool Lockable
        {
            get
            {
                return m_bLockable;
            }
            set
            {
                // Only a change of value does anything, so the PBWIDTH width adjustment is applied
                // once per switch and not repeated.
                if (m_bLockable != value)
                {
                    m_bLockable = value;

                    if (m_bLockable == false)
                    {
                        // Switching locking off also resets the state to locked, the same state a
                        // new control starts in.
                        m_bLocked = true;
                        m_picLock.Visible = false;

                        // Reset any width changes due to the lock icon
                        m_ctrl.Width += PBWIDTH;
                    }
                    else
                    {
                        m_picLock.Visible = true;

                        // Change the width to accommodate the lock icon
                        m_ctrl.Width -= PBWIDTH;
                    }
                    
                    if (!DisableRefresh)
                    {
                        // Refresh repaints at once; Invalidate only queues a repaint, which is
                        // what DisableRefresh selects.
                        this.Refresh();
                    }
                    else
                    {
                        this.Invalidate();
                    }
                }
            }
        }

        public bool IsLocked
        {
            get { return m_bLocked; }
        }

        public void Lock()
        {
            // Does nothing unless locking is enabled and the control is currently unlocked, so
            // repeated calls change nothing.
            if (m_bLockable && !m_bLocked)
            {
                // dispose current image
                m_picLock.Image.Dispose();

                m_picLock.Image = Properties.Resources.Lock;
                m_bLocked = true;
                Invalidate();
            }
        }

        public void Unlock()
        {
            // Mirror of Lock: acts only when lockable and currently locked.
            if (m_bLockable && m_bLocked)
            {
                // dispose current image
                m_picLock.Image.Dispose();

                m_picLock.Image = Properties.Resources.Unlock;
                m_bLocked = false;
                Invalidate();
            }
        }

        // Apply reflocks only.
        public void ApplyLock(VolatileData objVData)
        {
            try
            {
                // A key listed among the variables for the current sample type unlocks the
                // control, any other key locks it; if the lookup throws, the exception is
                // swallowed and the state stays as it was.
                if (objVData.Variables(objVData.SampleType, (Dictionary<string, string>)null).Contains(Key))
                    Unlock();
                else
                    Lock();
            }
            catch (Exception)
            { }
        }

        // Apply any lock.
        public void ApplyLock(bool bLock)
        {
            try
            {
                // Exceptions from Lock or Unlock are swallowed; both have no effect on a control
                // that is not lockable.
                if (bLock)
                    Lock();
                else
                    Unlock();
            }
            catch (Exception)
            { }
        }

        public void UpdateLock(VolatileData objVData)
        {
            // Non-lockable controls write nothing; otherwise the key is recorded as a variable
            // exactly when the control is unlocked, matching the test in ApplyLock.
            if (m_bLockable)
            {
                // reverse current 'locked' property since it will not
                // get updated until focus is lost. So CRITICAL to set GotFocus/LostFocus
                // for each lockable user control.

                objVData.Variable(Key, !IsLocked);
            }
        }

        private void OnLockClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The icon only toggles when locking is on; LockToggled fires after the state has
                // changed, so handlers read the new IsLocked.
                if (m_bLockable)
                {
                    if (m_bLocked)
                        Unlock();
                    else
                        Lock();

                    if (LockToggled != null)
                    {
                        LockToggled(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex) { Tracer.Exception(ex); }
        }

        protected override void Dispose(bool disposing)
        {
            // The lock image is disposed and cleared before base disposal, the same way the image
            // swaps dispose their old image.
            if (m_picLock.Image != null)
            {
                m_picLock.Image.Dispose();
                m_picLock.Image = null;
            }
            
            base.Dispose(disposing);
        }
    }
}
